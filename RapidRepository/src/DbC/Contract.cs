/*
 * Argument guard: Requires throws ArgumentException, naming the parameter in the message, whenever
 * the given condition is false.
 */
namespace RapidRepository.DbC
{ 
    using System;
    using System.Globalization;

    public static class Contract
    {
        public static void Requires(string parameterName, bool assertion)
        {
           if(!assertion)
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "{0} failed a contract assertion.", parameterName));
        }
    }
}
