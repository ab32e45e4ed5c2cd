namespace PelmeRa.Model
{
    /// <summary>
    /// 计价方式 (Item.ValuationFlag): 0普通 1计重 2计件, compared as text. Anything but a counted
    /// (普通) item carries a fresh-food barcode.
    /// </summary>
    public enum ValuationFlags
    {
        计个 = 0
    }
}
