/*
 * Wraps a native event queue and pumps it on a background thread, passing lookup-table generation
 * notifications and progress events to .NET handlers. ListenToEventsOf attaches a generator's
 * handlers and creates two native subscriptions that feed this queue. Run starts the thread that
 * pops events and routes them by subscription handle, and Stop ends that thread. The subscription
 * fields and event delegates are shared between the caller's thread and the pump thread, and
 * subscription changes are made under a lock on the instance. Disposal stops the pump before it
 * releases the subscriptions and the queue handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Threading;

namespace DataCopy.PxxInternalAPIClrBinding
{
    public class PxxEventQueue : PxxObject
    {
        [ DllImport("PxxInternalAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        static extern ulong Pxx_EventQueue_New ( int capacity );

        [ DllImport("PxxInternalAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        static extern void Pxx_EventQueue_Release ( ulong handle );

        [ DllImport("PxxInternalAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        static extern void Pxx_EventQueue_SetWaitTimeout ( ulong handle , int timeOutInMilliSeconds );

        [ DllImport("PxxInternalAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        static extern PxxEvent Pxx_EventQueue_Pop ( ulong handle );

        [ DllImport("PxxInternalAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        [ return : MarshalAs ( UnmanagedType.I1 ) ]
        static extern bool Pxx_EventQueue_HasOverflown ( ulong handle );

        [ DllImport("PxxInternalAPI.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl) ]
        static extern void Pxx_Subscription_Release ( ulong handle );

        /// <summary>
        /// Native subscription handles for the current generator, or null when nothing is
        /// subscribed; ProcessEvents compares each popped event against them to route it.
        /// </summary>
        ulong? lookupTableSubscription;
        ulong? progressSubscription;
        Thread thread;
        /// <summary>
        /// Stop sets this flag and the pump thread reads it between Pop calls; it is volatile so
        /// the loop sees the change without taking a lock.
        /// </summary>
        volatile bool terminate;

        internal event Action<PxxLookupTableGenerationProgress> LookupTableProgress;
        internal event Action<PxxLookupTableGenerationNotification> LookupTableNotification;

        /// <summary>
        /// The default capacity of 30 goes to the native queue, and the error check right after
        /// creation surfaces a failed Pxx_EventQueue_New before any other call uses the handle; the
        /// wait timeout starts at 1000 ms.
        /// </summary>
        public PxxEventQueue ( int capacity = 30 ) : base(Pxx_EventQueue_New(capacity))
                {
                PxxObject.QueryLastError ();
                SetWaitTimeout ( 1000 );
                }

        public void SetWaitTimeout ( int timeOutInMilliSeconds )
        {
            Pxx_EventQueue_SetWaitTimeout ( Handle, timeOutInMilliSeconds );
            PxxObject.QueryLastError ();
        }

        public bool HasOverflown()
        {
            return Pxx_EventQueue_HasOverflown(Handle);
        }

        public void Stop()
        {
            // Stop sets the flag and polls every 50 ms until the pump thread has exited.
            // ProcessEvents checks the flag only between Pop calls, so how long this waits depends
            // on how long a Pop blocks. It returns at once if Run was never called.
            while ( thread != null && thread.IsAlive )
                {
                terminate = true;

                Thread.Sleep ( 50 );
                }
        }

        public void ListenToEventsOf(LookupTableGenerator lookupTableGenerator)
            {
            // This uses the same monitor as StopListeningToEventsOfLookupTableGenerator, which it
            // calls re-entrantly, so two generator swaps cannot interleave.
            lock ( this )
                {
                // A previous generator's subscriptions and handlers are released first.
                StopListeningToEventsOfLookupTableGenerator();
                this.LookupTableNotification += lookupTableGenerator.OnNotification;
                this.lookupTableSubscription = LookupTableGenerator.Pxx_LookupTableGenerator_OnNotification(lookupTableGenerator.Handle, Handle);
                PxxObject.QueryLastError();

                this.LookupTableProgress += lookupTableGenerator.OnProgress;
                this.progressSubscription = LookupTableGenerator.Pxx_LookupTableGenerator_OnProgress(lookupTableGenerator.Handle,Handle);
                PxxObject.QueryLastError();
                }
            }

        public void StopListeningToEventsOfLookupTableGenerator()
        {
            lock ( this )
            {
                if ( lookupTableSubscription != null )
                {
                    Pxx_Subscription_Release ( lookupTableSubscription.Value );
                    PxxObject.QueryLastError ();
                    lookupTableSubscription = null;
                    // Setting the event to null drops every attached handler, not only the
                    // generator's own.
                    LookupTableNotification = null;
                }

                if ( progressSubscription != null )
                {
                    Pxx_Subscription_Release ( progressSubscription.Value );
                    PxxObject.QueryLastError ();
                    progressSubscription = null;
                    LookupTableProgress = null;
                }
            }
        }

        public void Run()
        {
            // The flag is reset so that a queue stopped earlier can run again.
            terminate = false;
            thread = new Thread ( ProcessEvents );
            thread.Start ();
        }

        void ProcessEvents ()
        {
            while(!terminate)
                {
                // A Pop that times out yields no event to process, and the loop goes back to
                // checking terminate.
                PxxEvent e = Pxx_EventQueue_Pop(Handle);

                if(Api.GetLastError() != Error.Timeout)
                    {
                    PxxObject.QueryLastError ();
                    // The event is routed by comparing its subscription handle with the stored
                    // ones; events from other subscriptions are dropped.
                    // Each field is read once, as StopListeningToEventsOfLookupTableGenerator may
                    // clear it on another thread meanwhile.
                    if ( e.Subscription == lookupTableSubscription )
                        {
                        var notification = LookupTableNotification;
                        if ( notification != null )
                            {
                            notification ( (PxxLookupTableGenerationNotification)e );
                            }
                        }
                    else if ( e.Subscription == progressSubscription )
                        {
                        var progress = LookupTableProgress;
                        if ( progress != null )
                            progress ( (PxxLookupTableGenerationProgress)e );
                        }
                    }
                }
        }

        protected override void DisposeHandle()
        {
            // The pump is stopped first so it cannot pop from the queue handle released below.
            Stop();
            StopListeningToEventsOfLookupTableGenerator();
            Pxx_EventQueue_Release ( Handle );
        }
    }
}
