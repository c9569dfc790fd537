/*
 * Internal return codes for license checking. VL_NoError is zero, and the other members name
 * failures in messaging, cryptography, communication, the server, license or key files, or
 * computer-code matching.
 */
namespace Zalverex.JalteVio.UI
{
    /// <summary>
    /// 授权校验的返回码
    /// </summary>
    internal enum VL_RetCode
    {
        VL_NoError = 0,
        VL_MsgConnectError,
        VL_CryptoError,
        VL_Communication_Timeout,
        VL_Communication_Error,
        VL_Server_Internal_Error,
        VL_Server_ActivationCode_Not_Exist,
        VL_Server_Exceed_Period_Use,
        VL_Server_Db_Error,
        VL_License_File_Not_Exist,
        VL_Read_License_File_Error,
        VL_Public_Key_File_Not_Exist,
        VL_Client_Internal_Error,
        VL_Computer_Code_Not_Matched,
        VL_Illegal_License_file
    }
}
