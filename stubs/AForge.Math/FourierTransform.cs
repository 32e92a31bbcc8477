// Stand-in for AForge.Math.FourierTransform (AForge.NET): the in-place FFT, handed on to MathNet.Numerics.
using System;
using MathNet.Numerics.IntegralTransforms;

namespace AForge.Math
{
    public static class FourierTransform
    {
        public enum Direction
        {
            Forward = 1,
            Backward = -1
        }

        /// <summary>
        /// Transforms data in place; its length must be a power of 2. As AForge, the forward transform
        /// divides by the length, the backward one is unscaled.
        /// </summary>
        public static void FFT(Complex[] data, Direction direction)
        {
            int n = data.Length;
            var work = new System.Numerics.Complex[n];
            for (int i = 0; i < n; i++)
            {
                work[i] = new System.Numerics.Complex(data[i].Re, data[i].Im);
            }
            if (direction == Direction.Forward)
            {
                Fourier.Forward(work, FourierOptions.NoScaling);
                for (int i = 0; i < n; i++)
                {
                    work[i] /= n;
                }
            }
            else
            {
                Fourier.Inverse(work, FourierOptions.NoScaling);
            }
            for (int i = 0; i < n; i++)
            {
                data[i] = new Complex(work[i].Real, work[i].Imaginary);
            }
        }
    }
}
