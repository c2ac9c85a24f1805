/*
 * Turns an eight-character activation code into an environment label by reading its first two
 * characters as a number. The constructor records the numeric values defined in
 * LantetecEnvironments. GetEnvironment accepts the number only if it is one of them, then maps it
 * to a fixed label such as "dev" or "prod". Every other case gives null.
 */
using Alvono.Base.Base.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Lantetec.Domain.Data
{
    public class ActivationCode
    {
        private readonly List<int> _environments;
        public ActivationCode(string code)
        {
            Code = code;
            // Captured once per instance; GetEnvironment checks membership in this list before it
            // casts the number to the enum.
            _environments = Enum.GetValues(typeof(LantetecEnvironments)).Cast<int>().ToList();
        }

        public string Code { get; }

        public string GetEnvironment()
        {
            string result = null;
            // A null or empty code, or one of any length other than eight, skips parsing and
            // returns null.
            if (!string.IsNullOrEmpty(Code) && Code.Length == 8)
            {
                string enviromentCode = Code.Substring(0, 2);
                // A leading zero is dropped, so "05xxxxxx" is parsed from "5". A prefix like "5A"
                // fails TryParse, and the method returns null.
                enviromentCode = enviromentCode.StartsWith("0") ? enviromentCode[1].ToString() : enviromentCode;
                if (int.TryParse(enviromentCode, out var environmentId) && _environments.Contains(environmentId))
                {
                    // we set the environment we need.
                    switch ((LantetecEnvironments)environmentId)
                    {
                        case LantetecEnvironments.Local:
                          result= "local";
                            break;
                        case LantetecEnvironments.AlvonoDev:
                         result = "dev";
                            break; 
                        case LantetecEnvironments.AlvonoAcc:
                        result = "acceptance";
                            break;
                        case LantetecEnvironments.AlvonoProd:
                       result = "prod";
                            break;

                        case LantetecEnvironments.LordatixDev:
                           result = "lordatix.dev";
                            break;
                        case LantetecEnvironments.LordatixTest:
                        result = "lordatix.test";
                            break;
                        case LantetecEnvironments.LordatixAcc:
                           result = "lordatix.acceptance";
                            break;
                        case LantetecEnvironments.LordatixProd:
                        result = "lordatix.prod";
                            break;
                       
                    }
                }
            }
            return result;
        }
    }
}
