/*
 * Declares a serializable exception type with no state of its own, so callers can catch it apart
 * from other exceptions while it carries just a message and an optional inner exception.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Alrinor.Scanning.Data
{
   [Serializable]
   public class DriveNotAvailableException: Exception
   {
      /// <summary>
      /// NoInlining keeps each constructor as its own frame in stack traces instead of letting the
      /// JIT fold it into the caller.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      public DriveNotAvailableException()
      {
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public DriveNotAvailableException(string message)
         : base(message)
      {
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public DriveNotAvailableException(string message, Exception inner)
         : base(message, inner)
      {
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      protected DriveNotAvailableException(
         SerializationInfo info,
         StreamingContext context)
         : base(info, context)
      {
      }
   }
}
