/*
 * Declares a serializable exception type that only forwards its arguments to Exception and adds
 * nothing else.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Alrinor.Scanning.Data
{
   [Serializable]
   public class ProjectFolderException : Exception
   {
      [MethodImpl(MethodImplOptions.NoInlining)]
      public ProjectFolderException()
      {
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public ProjectFolderException(string message)
         : base(message)
      {
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public ProjectFolderException(string message, Exception inner)
         : base(message, inner)
      {
      }

      /// <summary>
      /// Lets deserialization rebuild an instance; because the class declares no extra fields, the
      /// base constructor restores all of its state.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      protected ProjectFolderException(
         SerializationInfo info,
         StreamingContext context)
         : base(info, context)
      {
      }
   }
}
