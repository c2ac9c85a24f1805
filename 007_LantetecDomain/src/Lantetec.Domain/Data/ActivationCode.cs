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
            _environments = Enum.GetValues(typeof(LantetecEnvironments)).Cast<int>().ToList();
        }

        public string Code { get; }

        public string GetEnvironment()
        {
            string result = null;
            if (!string.IsNullOrEmpty(Code) && Code.Length == 8)
            {
                string enviromentCode = Code.Substring(0, 2);
                enviromentCode = enviromentCode.StartsWith("0") ? enviromentCode[1].ToString() : enviromentCode;
                int environmentId = Convert.ToInt32(enviromentCode);
                if (_environments.Contains(environmentId))
                {
                    // we set the environment we need.
                    switch ((LantetecEnvironments)environmentId)
                    {
                        case LantetecEnvironments.Local:
                          result= "local";
                            break;
                        case LantetecEnvironments.DevizV:
                         result = "dev";
                            break; 
                        case LantetecEnvironments.Acceptance:
                        result = "acceptance";
                            break;
                        case LantetecEnvironments.Production:
                       result = "prod";
                            break;

                        case LantetecEnvironments.LORDATIXDev:
                           result = "lordatix.dev";
                            break;
                        case LantetecEnvironments.LORDATIXTest:
                        result = "lordatix.test";
                            break;
                        case LantetecEnvironments.LORDATIXAcc:
                           result = "lordatix.acceptance";
                            break;
                        case LantetecEnvironments.LORDATIXProd:
                        result = "lordatix.prod";
                            break;
                       
                    }
                }
            }
            return result;
        }
    }
}
