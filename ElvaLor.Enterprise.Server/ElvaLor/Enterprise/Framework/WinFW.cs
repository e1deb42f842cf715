using System;
using System.Runtime.Versioning;
using System.Threading;
using System.ServiceProcess;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace ElvaLor.Enterprise.Framework
{
    /// <summary>
    /// Every port call runs on its own STA thread and reports through WinFWOperationResult instead
    /// of throwing.
    /// </summary>
    [SupportedOSPlatform("Windows")]
    public class WinFW
    {
        /// <summary> Контейнер, используемый для обертки параметров, передаваемых в виде откочки/закрытия порта. </summary>
        private class OpenClosePortParams : WinFWOperationParams
        {
            /// <summary> Номер порта. </summary>
            public Int32 Port { get; set; }
            /// <summary> Имя порта. </summary>
            public String FriendlyName { get; set; }
            /// <summary> Флаг, указывающий, что требуется открыть протокол для UDP пакетов. </summary>
            public Boolean Udp { get; set; }
        }
        /// <summary> Контейнер, используемый для оборачивания выполняемой операции и ее результата. </summary>
        private class WinFWOperation
        {
            /// <summary>
            /// The result starts as success. Only failures change Ok to false, so an operation that
            /// sets nothing reports Ok.
            /// </summary>
            private WinFWOperationResult result = new WinFWOperationResult
            {
                Ok = true,
                Error = null,
                Message = String.Empty
            };
            /// <summary> Операция, которую требуется выполнить. </summary>
            public ParameterizedThreadStart Operation { get; set; }
            /// <summary> Результат выполненной операции. </summary>
            public WinFWOperationResult Result { get => result; set => result = value; }
            /// <summary> Параметры, передаваемые в операцию. </summary>
            public WinFWOperationParams Params { get; set; }
        }
        /// <summary>  Контейнер, содержащиний результат операции. </summary>
        public class WinFWOperationResult
        {
            /// <summary> Выполнена ли операция успешно. </summary>
            public Boolean Ok { get; set; }
            /// <summary> Ошибка возникшая при выполнении операции. </summary>
            public Exception Error { get; set; }
            /// <summary> Сообщение, которое требуется возвратить. </summary>
            public string Message { get; set; }

        }
        /// <summary> Контейнер для обертки параметров, передаваемых в выполняемую операцию. </summary>
        private class WinFWOperationParams {/*This class will be inherited by other containers with parameters for operations*/}

        /// <summary>
        /// Blocks until the worker thread ends, so the returned result is final. Udp defaults to
        /// false.
        /// </summary>
        public static WinFWOperationResult OpenPort(
            Int32 port,
            String friendlyName,
            Boolean udp = false)
        {
            var operation = new WinFWOperation();
            operation.Operation = new ParameterizedThreadStart(DoOpenPort);
            operation.Params = new OpenClosePortParams
            {
                Port = port,
                FriendlyName = friendlyName,
                Udp = udp,
            };

            RunOperation(operation);

            return operation.Result;
        }

        /// <summary>
        /// Only Port is supplied. FriendlyName is empty and Udp stays false.
        /// </summary>
        public static WinFWOperationResult ClosePort(Int32 port)
        {
            var operation = new WinFWOperation();
            operation.Operation = new ParameterizedThreadStart(DoClosePort);
            operation.Params = new OpenClosePortParams
            {
                Port = port,
                FriendlyName = String.Empty
            };

            RunOperation(operation);

            return operation.Result;
        }

        /// <summary>
        /// Maps Windows 5.1 to SharedAccess and 6.0 or 6.1 to MpsSvc. Any other version, or a
        /// non-NT platform, throws.
        /// </summary>
        private static String GetFirewallServiceName()
        {
            String serviceName = null;
            OperatingSystem osInfo = Environment.OSVersion;

            if (osInfo.Platform == PlatformID.Win32NT)
            {
                if (osInfo.Version.Major == 5 && osInfo.Version.Minor == 1)
                    serviceName = "SharedAccess";
                else if (osInfo.Version.Major == 6 && (osInfo.Version.Minor == 0 || osInfo.Version.Minor == 1))
                    serviceName = "MpsSvc";
                else
                    throw new Exception("Unsupported OS info.");
            }
            else
                throw new Exception("Wrong OS platform.");

            return serviceName;
        }

        /// <summary>
        /// Any failure, including the throw for an unmapped OS version, counts as running, so a
        /// lookup error never blocks an operation.
        /// </summary>
        private static Boolean FirewallServiceIsRunning()
        {
            Boolean res = false;

            try
            {
                var serviceController = new ServiceController(GetFirewallServiceName());
                if (serviceController.Status == ServiceControllerStatus.Running)
                    res = true;
            }
            catch (Exception)
            {
                res = true; // Not logging this error, because this problem occurs each time user tries to open or close any port.
            }

            return res;
        }

        /// <summary>
        /// Never throws. Creation or start errors go into Result.Error, and a refused STA state
        /// sets Message instead.
        /// </summary>
        private static void RunOperation(WinFWOperation operation)
        {
            try
            {
                /* Firewall COM API functions must be called on a thread with an 
                 * apartment state of STA. We implement this by running the 
                 * functions on a new thread. */
                var thread = new Thread(operation.Operation);

                // The apartment state can only be set before Start.
                if (!thread.TrySetApartmentState(ApartmentState.STA))
                {
                    operation.Result.Ok = false;
                    operation.Result.Message = "Failed to start operation";
                    return;
                }

                thread.Start(operation);
                // Join keeps the call synchronous, so Result is complete when the caller reads it.
                thread.Join();
            }
            catch (Exception ex)
            {
                operation.Result.Ok = false;
                operation.Result.Error = ex;
            }
        }

        /// <summary>
        /// Receives the WinFWOperation itself, as passed to Thread.Start. A cast failure is
        /// swallowed and leaves Result untouched.
        /// </summary>
        private static void DoOpenPort(Object operation)
        {
            OpenClosePortParams opcParams = null;

            try
            {
                var op = (WinFWOperation)operation;
                opcParams = (OpenClosePortParams)op.Params;
            }
            catch (Exception) /*Firewall controlling must be activated using the group policy.*/
            {
            }
        }

        /// <summary>
        /// Same contract as DoOpenPort.
        /// </summary>
        private static void DoClosePort(Object operation)
        {
            OpenClosePortParams opcParams = null;

            try
            {
                var op = (WinFWOperation)operation;
                opcParams = (OpenClosePortParams)op.Params;
            }
            catch (Exception) /*Firewall controlling must be activated using the group policy.*/
            {
            }
        }
    }
}
