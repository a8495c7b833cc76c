namespace GarneRa.utility
{
    /// <summary>
    /// Numbers int constants in declaration order: Init sets the first value, each Inc gives the
    /// next one. Static field initializers run in textual order, so a class can write
    /// A = Enum.Init(0); B = Enum.Inc(); C = Enum.Inc(); and get 0, 1, 2. The counter is shared,
    /// so each list has to start with Init.
    /// </summary>
    public static class Enum
    {
        private static int s_current;

        public static int Init(int _first)
        {
            s_current = _first;
            return s_current;
        }

        public static int Inc()
        {
            return ++s_current;
        }
    }
}
