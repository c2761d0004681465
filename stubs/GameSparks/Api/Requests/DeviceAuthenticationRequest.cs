// Stands in for GameSparks' GameSparks.Api.Requests.DeviceAuthenticationRequest: sign-in by this device's id.
using GameSparks.Api.Responses;
using GameSparks.Core;

namespace GameSparks.Api.Requests
{
    public class DeviceAuthenticationRequest : GSTypedRequest<DeviceAuthenticationRequest, AuthenticationResponse>
    {
        public DeviceAuthenticationRequest() : base(".DeviceAuthenticationRequest")
        {
            _Set("deviceId", UnityEngine.SystemInfo.deviceUniqueIdentifier);
            _Set("deviceOS", "ANDROID");
        }
    }
}
