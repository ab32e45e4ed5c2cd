namespace ZenveVia
{
    /// <summary>
    /// 数据编码方式
    /// </summary>
    public enum DataEncodeMode : int
    {
        Dec = 0,
        Hex = 1,
    }
}
