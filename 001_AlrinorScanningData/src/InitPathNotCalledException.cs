/*
 * Declares another serializable exception with no members of its own, whose four constructors pass
 * their arguments straight to the matching Exception constructors.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;

namespace Alrinor.Scanning.Data
{
   [Serializable]
   public class InitPathNotCalledException : Exception
   {
      [MethodImpl(MethodImplOptions.NoInlining)]
      public InitPathNotCalledException()
      {
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      public InitPathNotCalledException(string message)
         : base(message)
      {
      }

      /// <summary>
      /// The inner exception becomes InnerException, so the underlying failure is still reachable
      /// when this exception is caught.
      /// </summary>
      [MethodImpl(MethodImplOptions.NoInlining)]
      public InitPathNotCalledException(string message, Exception inner)
         : base(message, inner)
      {
      }

      [MethodImpl(MethodImplOptions.NoInlining)]
      protected InitPathNotCalledException(
         SerializationInfo info,
         StreamingContext context)
         : base(info, context)
      {
      }
   }
}
