using System;

namespace LanvoRio.Math
{

    public class PoissonRand
    {
        // Private intance variables
        private Random m_random;
        /// <summary>
        /// For lambda 1, C is about 0.368; an immediate draw below that returns 0.
        /// </summary>
        private double m_lambda = 1;

        // Public instance functions
        public PoissonRand(double lambda)
        {
            //
            // Constructor - creates a new random number generator
            //
            m_lambda = lambda;
            m_random = new Random();
        }

        public PoissonRand(double lambda, int seed)
        {
            //
            // Constructor - creates a new random number generator, seeded by the caller
            //
            m_lambda = lambda;
            // The same seed and lambda reproduce the same sequence of counts.
            m_random = new Random(seed);
        }

        public double NextDouble()
        {
            //
            // Return a random number 
            //

            // First intermediate value
            double A = 0;

            // Second intermediate value
            double B = 1;

            // Exponential of negative lambda
            double C = System.Math.Exp(-m_lambda);

            // Generates sequential random numbers, and multiplies them.  
            // Stops when they have a product < the value of C
            // Returns one less than the number of multiplications it took to reach the stopping condition
            while (true)
            {
                // Knuth's method: multiplying uniforms in [0,1) until the product drops below
                // e^-lambda yields a Poisson count; runtime grows with lambda.
                B *= m_random.NextDouble();
                if (B < C)
                {
                    break;
                }
                // A counts only the factors that kept B at or above C, so the returned count is
                // one less than the number of draws.
                A++;
            }

            return A;
        }
    }



}
