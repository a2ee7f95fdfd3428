/*
 * Exception carrying a message and optionally an inner exception; both constructors only pass
 * these on to Exception.
 */
using System;

namespace VisualSafeMove2StopDistanceSimulator
{
    class StopDistanceSimulationException : Exception
    {

        public StopDistanceSimulationException(string message)
            :base(message)
        {

        }
        public StopDistanceSimulationException(string message, Exception innerException)
            :base(message, innerException)
        {

        }
    }
}
