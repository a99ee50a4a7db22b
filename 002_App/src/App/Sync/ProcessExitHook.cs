/*
 * Relays the current AppDomain's ProcessExit event to the handlers added here, passing itself as
 * sender. Relaying starts only after HookProcessExit, and each call to it subscribes once more.
 */
using System;
using App.Reflection.Proxies;

namespace App.Sync
{
    internal class ProcessExitHook : IEventSource
    {
        private EventHandler _onProcessExit;

        public void HookProcessExit()
        {
            AppDomain.CurrentDomain.ProcessExit += OnProcessExit;
        }

        private void OnProcessExit(object sender, EventArgs e)
        {
            this._onProcessExit?.Invoke(this, EventArgs.Empty);
        }

        public void AddExitHandler(EventHandler handler)
        {
            _onProcessExit += handler;
        }

        public void RemoveExitHandler(EventHandler handler)
        {
            _onProcessExit -= handler;
        }
    }
}
