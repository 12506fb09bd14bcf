/*
 * Converts exceptions into WCF faults carrying a ServiceFault, so service operations can throw a
 * uniform fault; the other overloads all funnel into the four-argument version, which logs and
 * wraps, while an obsolete overload only logs and hands the exception back.
 */
using System;
using System.ServiceModel;
using System.Security.Cryptography.X509Certificates;
using System.Security.Authentication;
using Dorvafen.ScriptExchange.DataContracts;
using dorvaFen.Adapter.Common.Helpers;

namespace dorvaFen.Adapter.Comms.Helpers
{
    public class ServiceFaultHelper
    {
        public static FaultException<ServiceFault> HandleException(Exception ex, string errorCode, string errorMessage, ServiceName serviceName = ServiceName.Adapter)
        {
            // Exact type match only: an existing ServiceFault fault passes through unlogged and
            // unwrapped, but a subclass of it would be wrapped again.
            if (ex.GetType() == typeof(FaultException<ServiceFault>))
                return (FaultException<ServiceFault>)ex;

            // Logging failures are swallowed so the fault is still returned.
            try
            {
                LogHelper.WriteException(ex);
            }
            catch (Exception) { }

            return new FaultException<ServiceFault>(new ServiceFault(errorCode, errorMessage, ex.Message, serviceName.ToString()), new FaultReason(errorMessage));
        }

        /// <summary>
        /// Uses EC9001 as the error code when none is given.
        /// </summary>
        public static FaultException<ServiceFault> HandleException(Exception ex, string errorMessage, ServiceName serviceName) { return HandleException(ex, "EC9001", errorMessage, serviceName); }

        public static FaultException<ServiceFault> HandleException(String errorCode, string errorMessage, ServiceName serviceName = ServiceName.Adapter) { return HandleException(new Exception(errorMessage), errorCode, errorMessage, serviceName); }

        [Obsolete("This attempt at overload does not return a FaultException<ServiceFault>. Please reconsider its use. PS add ServiceName as 2nd param to fix", false)]
        public static Exception HandleException(Exception ex)
        {
            try
            {
                LogHelper.WriteException(ex);
            }
            catch (Exception) { }

            return ex;
        }
    }
}
