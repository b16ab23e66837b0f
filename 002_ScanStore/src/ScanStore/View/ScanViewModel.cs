namespace ScanStore.View
{
    using System.Runtime.CompilerServices;

    using Alrinor.Scanning.Data;

    /// <summary>
    /// View model for data from scanning process.
    /// </summary>
    public abstract class ScanViewModel : ResultViewModel
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScanViewModel"/> class.
        /// </summary>
        /// <param name="result">Result from scanning.</param>
        /// <param name="scanStore">Load of result or preview of result.</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected ScanViewModel(ScanResult result, IScanStore scanStore)
            : base(result, scanStore)
        {
        }

        /// <summary>
        /// Gets the result as a scan result.
        /// </summary>
        /// <value> The result from scanning. </value>
        public ScanResult ScanResult
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The constructor only accepts a ScanResult, so this cast depends on Result still
                // holding that object.
                return (ScanResult)this.Result;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the environmental correction is shown.
        /// </summary>
        /// <value> True unless the result uses the LSA correction. </value>
        public bool ShowEnvironmentalCorrection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // The correction is hidden only when the result carries the LSA correction; every
                // other correction value shows it.
                return !this.ScanResult.EnvironmentalCorrection.Equals(EnvironmentalCorrection.LsaCorrection);
            }
        }

        /// <summary>
        /// Gets the Atmospheric correcton for show.
        /// </summary>
        public IAtmosphericCorrection AtmosphericCorrection
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // A new wrapper is built on every read, so a change notification makes bindings
                // pick up the result's current correction.
                return new ScanAtmosphericCorrection(this.ScanResult);
            }
        }

        /// <summary>
        /// Gets a value indicating whether the reset button is enabled
        /// </summary>
        public override bool CanResetScaleFactor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                // Reset is offered exactly when the correction is shown, so a result with the LSA
                // correction cannot be reset.
                return this.ShowEnvironmentalCorrection;
            }
        }

        /// <summary>
        /// Gets a value indicating whether the environmental/sensor scaling and atmospheric correction fraction should be shown.
        /// </summary>
        public override bool HasScaleFactor
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Resets the environmental correction and updates the atmosheric correction update to show the original fraction
        /// from the actvity result where the correction was performed
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public override void ResetScaleFactor()
        {
            // This guard also covers direct calls, not only the bound button, so an LSA-corrected
            // result is left unchanged.
            if (!this.CanResetScaleFactor)
            {
                return;
            }

            // The result is reset before it is stored, and notifications come last so bindings
            // re-read the stored state.
            this.ScanResult.ResetEnvironmentalCorrection();
            this.ScanStore.Update(this.ScanResult);
            // These names must match the property names exactly, or the bindings will not refresh.
            this.OnPropertyChanged("AtmosphericCorrection");
            this.OnPropertyChanged("ShowEnvironmentalCorrection");
        }
    }
}
