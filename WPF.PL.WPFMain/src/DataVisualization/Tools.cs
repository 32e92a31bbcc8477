namespace WPF.PL.WPFMain.Windows.Main.DataVisualization
{
    /// <summary>
    /// Small numeric helpers of the signal viewer.
    /// </summary>
    public static class Tools
    {
        /// <summary>
        /// The smallest power of 2 that is at least n (1 for n below 2), the length an FFT is padded to:
        /// 1000 gives 1024, 1024 stays 1024.
        /// </summary>
        public static int GetNextPowerOf2(int n)
        {
            int power = 1;
            while (power < n)
            {
                power <<= 1;
            }
            return power;
        }
    }
}
