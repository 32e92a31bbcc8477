namespace C1.WPF.C1Chart
{
    /// <summary>
    /// Internal class that represents a Spline.
    /// </summary>
    internal class Spline
    {
        private double[] x;
        private double[] y;
        private double[] ysw;
        private double[] ydw;
        private int number;

        /// <summary>
        /// Get the coefficients of the Spline
        /// </summary>
        /// <param name="x">Points</param>
        /// <param name="y">Points</param>
        public void GetSpline(double[] x, double[] y)
        {
            this.x = x;
            this.y = y;
            this.number = x.Length;

            ysw = new double[number - 1];
            ydw = new double[number - 1];

            for (int k = 0; k < number - 1; k++)
            {
                if (k == 0)
                {
                    ysw[k] = (y[k + 1] - y[k]) / (x[k + 1] - x[k]);
                    ydw[k] = number == 2 ? ysw[k] : 0.5 * ((y[k + 2] - y[k + 1]) / (x[k + 2] - x[k + 1]) + (y[k + 1] - y[k]) / (x[k + 1] - x[k]));
                }
                else if (k == number - 2)
                {
                    ysw[k] = 0.5 * ((y[k + 1] - y[k]) / (x[k + 1] - x[k]) + (y[k] - y[k - 1]) / (x[k] - x[k - 1]));
                    ydw[k] = (y[k + 1] - y[k]) / (x[k + 1] - x[k]);
                }
                else
                {
                    ysw[k] = 0.5 * ((y[k + 1] - y[k]) / (x[k + 1] - x[k]) + (y[k] - y[k - 1]) / (x[k] - x[k - 1]));
                    ydw[k] = 0.5 * ((y[k + 2] - y[k + 1]) / (x[k + 2] - x[k + 1]) + (y[k + 1] - y[k]) / (x[k + 1] - x[k]));
                }
            }
        }
        /// <summary>
        /// Get the y value of the Spline for a given x value
        /// </summary>
        /// <param name="x">Value of the Spline</param>
        /// <param name="k">index</param>
        /// <returns>The y value of the Spline for a given x value</returns>
        public double GetValue(double x, int k)
        {
            double t = (x - this.x[k]) / (this.x[k + 1] - this.x[k]);
            if (x > this.x[k] && x > this.x[k + 1])
                t = 1;
            if (x < this.x[k] && x < this.x[k + 1])
                t = 0;

            double h1 = 2 * t * t * t - 3 * t * t + 1;
            double h2 = t * t * t - 2 * t * t + t;
            double h3 = -2 * t * t * t + 3 * t * t;
            double h4 = t * t * t - t * t;

            double dx = this.x[k + 1] - this.x[k];
            double result = h1 * this.y[k] + h2 * this.ysw[k] * dx + h3 * this.y[k + 1] + h4 * this.ydw[k] * dx;

            return result;
        }

        /// <summary>
        /// Get the y value of the Spline for a given x value
        /// </summary>
        /// <param name="x">Value of the Spline</param>
        /// <returns>The y value of the Spline for a given x value</returns>
        public double GetValue(double x)
        {
            int i = 0;

            double t = (x - this.x[i]) / (this.x[i + 1] - this.x[i]);
            if (x > this.x[i] && x > this.x[i + 1])
                t = 1;
            if (x < this.x[i] && x < this.x[i + 1])
                t = 0;

            double h1 = 2 * t * t * t - 3 * t * t + 1;
            double h2 = t * t * t - 2 * t * t + t;
            double h3 = -2 * t * t * t + 3 * t * t;
            double h4 = t * t * t - t * t;

            double dx = this.x[i + 1] - this.x[i];
            double result = h1 * this.y[i] + h2 * this.ysw[i] * dx + h3 * this.y[i + 1] + h4 * this.ydw[i] * dx;

            return result;
        }
    }
}
