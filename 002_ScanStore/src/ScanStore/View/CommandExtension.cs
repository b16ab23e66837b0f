using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;

namespace ScanStore.View
{
    /// <summary>
    /// Command glue for the view models' OnX()/OnCanX() method pairs: {v:Command ZoomIn} calls
    /// OnZoomIn of the element's data context (passing the command parameter when the method takes
    /// one) and is enabled by OnCanZoomIn, if the data context has it.
    /// </summary>
    public class CommandExtension : MarkupExtension
    {
        public CommandExtension(string name)
        {
            Name = name;
        }

        [ConstructorArgument("name")]
        public string Name { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            var target = serviceProvider.GetService(typeof(IProvideValueTarget)) as IProvideValueTarget;
            var element = target != null ? target.TargetObject as FrameworkElement : null;
            // Inside a template the target is not the element yet; returning this asks again per instance.
            if (element == null)
                return this;
            return new MethodCommand(element, Name);
        }
    }

    /// <summary>
    /// Reads the element's data context each time, so the command follows the selected view model.
    /// </summary>
    public class MethodCommand : ICommand
    {
        private readonly FrameworkElement _element;
        private readonly string _name;

        public MethodCommand(FrameworkElement element, string name)
        {
            _element = element;
            _name = name;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            var context = _element.DataContext;
            if (context == null || context.GetType().GetMethod("On" + _name) == null)
                return false;
            var canMethod = context.GetType().GetMethod("OnCan" + _name, Type.EmptyTypes);
            return canMethod == null || (bool)canMethod.Invoke(context, null);
        }

        public void Execute(object parameter)
        {
            var context = _element.DataContext;
            var method = context != null ? context.GetType().GetMethod("On" + _name) : null;
            if (method == null)
                return;
            method.Invoke(context, method.GetParameters().Length == 0 ? null : new[] { parameter });
        }
    }
}
