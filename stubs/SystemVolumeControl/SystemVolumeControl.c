/*
 * Stand-in for the maker's native SystemVolumeControl.dll (the system's audio endpoints: microphone
 * volume, mute, boost, loudness and the device-state callback), which is not in the tree.
 * It behaves as a machine with no audio endpoint: the object and COM calls succeed, no device is
 * found, and every volume, mute, boost and loudness call answers Error_Device with its out values 0.
 * Exports follow the DllImports of AudioDeviceManager (005): cdecl, wide strings for LPWStr, ANSI for LPStr.
 * Built for Windows x64 with MinGW-w64 by Main.csproj.
 */
#include <wchar.h>

#define EXPORT __declspec(dllexport)

/* AudioDeviceManager.VOLUMEErrorCode */
#define NO_ERROR_CODE 0
#define ERROR_DEVICE 6

typedef void (__stdcall *DeviceStateChangedFun)(void *pData, int nLen, int nNewState, void *p);

/* Kept and never called: with no device, no device changes state. */
static DeviceStateChangedFun stateCallback;
static void *stateCallbackArg;

EXPORT void CreateVolumeControlObj(void) { }

EXPORT void DestroyVolumeControlObj(void) { }

EXPORT int InitCom(void) { return NO_ERROR_CODE; }

EXPORT int UnInitCom(void) { return NO_ERROR_CODE; }

EXPORT int GetDefaultDevice(int type) { (void)type; return ERROR_DEVICE; }

EXPORT int GetDevice(int type, const wchar_t *deviceFriendlyName, wchar_t *deviceId, int nLen)
{
    (void)type;
    (void)deviceFriendlyName;
    if (deviceId != 0 && nLen > 0)
        deviceId[0] = L'\0';
    return ERROR_DEVICE;
}

EXPORT void CloseDevice(void) { }

EXPORT int GetVolume(int *volume) { *volume = 0; return ERROR_DEVICE; }

EXPORT int SetVolume(int volume) { (void)volume; return ERROR_DEVICE; }

EXPORT int GetMute(int *mute) { *mute = 0; return ERROR_DEVICE; }

EXPORT int Mute(void) { return ERROR_DEVICE; }

EXPORT int UnMute(void) { return ERROR_DEVICE; }

EXPORT int GetMicrophoneBoostPart(const char *micBoost) { (void)micBoost; return ERROR_DEVICE; }

EXPORT int GetMicrophoneBoostRange(float *min, float *max, float *step)
{
    *min = 0;
    *max = 0;
    *step = 0;
    return ERROR_DEVICE;
}

EXPORT int GetMicrophoneBoostLevel(float *volume) { *volume = 0; return ERROR_DEVICE; }

EXPORT int SetMicrophoneBoostLevel(float fLevel) { (void)fLevel; return ERROR_DEVICE; }

EXPORT int GetMicLoudnessPart(const char *micLoudness) { (void)micLoudness; return ERROR_DEVICE; }

EXPORT int GetLoudness(int *enable) { *enable = 0; return ERROR_DEVICE; }

EXPORT int SetLoudness(int enable) { (void)enable; return ERROR_DEVICE; }

EXPORT void SetDeviceStateChanedCallBack(DeviceStateChangedFun pFunc, void *p)
{
    stateCallback = pFunc;
    stateCallbackArg = p;
}
