using System;
using TELVAREN.BravaFen.Runner.Service.EventArguments;
using TELVAREN.BravaFen.Runner.Utils;

namespace TELVAREN.BravaFen.Runner.Service
{
    /// <summary>
    /// The windows' way to the device agent: owns one FlowManager, passes calls on to it and
    /// forwards its events.
    /// </summary>
    public class DeviceManager : IDeviceManager
    {
        private FlowManager _flowManager;

        public event EventHandler<bool> socketStatusChangedEvt;
        public event EventHandler<bool> serverRegisteredEvt;
        public event EventHandler onGetDeviceRequest;

        public DeviceStatus Status { get; private set; }

        public void Initialise()
        {
            _flowManager = new FlowManager();
            _flowManager.socketReadyEvt += (s, ready) => socketStatusChangedEvt?.Invoke(this, ready);
            _flowManager.serverRegisteredEvt += (s, registered) => serverRegisteredEvt?.Invoke(this, registered);
            _flowManager.onGetDeviceRequest += (s, e) => onGetDeviceRequest?.Invoke(this, e);
            Status = DeviceStatus.Initialised;
            Start();
        }

        public void StartSocketConnection(string token, string deviceId)
        {
            _flowManager.StartSocketConnection(token, deviceId);
        }

        public bool IsSocketConnected()
        {
            return _flowManager.isConnected;
        }

        public void Enable(MLFEAT_TYPE app, bool enable)
        {
            _flowManager.Enable(app, enable);
        }

        public void EnableAll()
        {
            _flowManager.EnableAll();
        }

        public void SendCameraState(bool attached)
        {
            _flowManager.SendCameraState(attached);
        }

        public void Start()
        {
            Status = DeviceStatus.Starting;
            _flowManager.Start();
            Status = DeviceStatus.Running;
        }

        public void Stop()
        {
            _flowManager.Stop();
            Status = DeviceStatus.Initialised;
        }

        public void Terminate()
        {
            _flowManager.Dispose();
            Status = DeviceStatus.Uninitialised;
        }

        public void HandleApp(MLFeatureEventArgs args)
        {
            _flowManager.HandleApp(args);
        }
    }
}
