using System;

namespace CalnoRen
{
    /// <summary>
    /// Keeps the hooks through which the platform keeps the machine awake during a measurement and
    /// lets it sleep again.
    /// </summary>
    public static class PowerManagement
    {
        internal static Action PreventSleep { get; private set; }

        internal static Action AllowSleep { get; private set; }

        public static void Init(Action preventSleep, Action allowSleep)
        {
            PreventSleep = preventSleep;
            AllowSleep = allowSleep;
        }
    }
}
