using SdlSerialPort;

namespace Km_CalculateWeightScale.Km_ScaleAll
{
    /// <summary>
    /// Number format for data sent to or read from a scale.
    /// </summary>
    public enum DataEncodeMode
    {
        Dec, // 十进制
        Hex, // 十六进制
    };

    /// <summary>
    /// Underlying values follow declaration order from 0, so reordering changes stored values.
    /// </summary>
    public enum QSBUnit
    {
        G,
        Kg,
        T,
        FenHK, // 港制
        QianHK, // 港制
        LiangHK, // 港制
        JinHK, // 港制斤
        DanHK, // 港制
        FenTaiWan, // 台制
        QianTaiWan, // 台制
        LiangTaiWan, // 台制
        JinTaiWan, // 台制斤
        DanTaiWan, // 台制
        GuSi,
        Pound, // 磅
        Kilopound, // 千磅
    }

}
