using System.Data.SqlClient;

namespace Km_CalculateWeightScale.YoYo
{
    //ai指示模式
    public enum AIItemShowMode
    {
        /// <summary>
        /// Items are laid out vertically.
        /// </summary>
        Vertical,//垂直模式
        /// <summary>
        /// Items are laid out horizontally.
        /// </summary>
        horizontal//横向模式
    }
}
