/*
 * Declares a serializable exception type with the usual four constructors, each passing its
 * arguments unchanged to the Exception base.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Alrinor.Scanning.Data
{
   [Serializable]
   public class ProjectLocationChangeException : Exception
   {
      /// <summary>
      /// With no message given, Message falls back to the default text that the base Exception
      /// class supplies.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      public ProjectLocationChangeException()
      {
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public ProjectLocationChangeException(string message)
         : base(message)
      {
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public ProjectLocationChangeException(string message, Exception inner)
         : base(message, inner)
      {
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      protected ProjectLocationChangeException(
         SerializationInfo info,
         StreamingContext context)
         : base(info, context)
      {
      }
   }
}
