// Stand-in for AForge.Math.Complex (AForge.NET): a mutable complex number, as the FFT callers set Re in place.
using System;

namespace AForge.Math
{
    public struct Complex
    {
        public double Re;
        public double Im;

        public Complex(double re, double im)
        {
            Re = re;
            Im = im;
        }

        public double Magnitude
        {
            get { return System.Math.Sqrt(Re * Re + Im * Im); }
        }
    }
}
