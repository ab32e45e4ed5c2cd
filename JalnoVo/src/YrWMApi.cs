/*
 * Plain data holders for payment channels and adverts. EvtatixAdvertsResult describes an advert
 * space with its display settings and nests EvtatixAdvert entries in advertsList.
 * EvtatixAdvertsStatus pairs an int status with an untyped result.
 */
using System;
using System.Collections.Generic;

namespace JalnoVo
{
    public class Evtatix
    {
        /// <summary>
        /// pay_type and payType below are separate properties, as C# treats the names as distinct.
        /// Filling one leaves the other null.
        /// </summary>
        public string pay_type { get; set; }
        public string channels { get; set; }
        public string switch_flag { get; set; }
        public string chann_desc { get; set; }

        public string couponType { get; set; }
        public string payType { get; set; }
        public string channelDesc { get; set; }
    }

    //小电商广告参数Model
    public class EvtatixAdvert
    {
        public string name { get; set; }
        public string presentation { get; set; }
        public string url { get; set; }
        public string image { get; set; }
        /// <summary>
        /// The advert ids here are double, while EvtatixAdvertsResult holds advertsId as string and
        /// advertsSpaceId as int. Copying between them needs an explicit conversion.
        /// </summary>
        public double advertsId { get; set; }
        public double advertsSpaceId { get; set; }
        public double duration { get; set; }
    }
    public class EvtatixAdvertsResult
    {
        public string productName { get; set; }
        public string placeName { get; set; }

        public int spaceType { get; set; }
        public int showType { get; set; }
        public string imageSize { get; set; }
        public string rowsAlign { get; set; }
        public string colsAlign { get; set; }
        public string frontSize { get; set; }
        public string frontColor { get; set; }

        public string name { get; set; }
        public string presentation { get; set; }
        public string url { get; set; }
        public string image { get; set; }

        /// <summary>
        /// Held here as a string and advertsSpaceId as an int, while each nested EvtatixAdvert
        /// holds both as double.
        /// </summary>
        public string advertsId { get; set; }

        public int advertsSpaceId { get; set; }
 
        /// <summary>
        /// Null until assigned. The count property is set on its own, and nothing here ties it to
        /// the list length.
        /// </summary>
        public List<EvtatixAdvert> advertsList { get; set; }
        public string advertsType { get; set; }
        public int count { get; set; }
    }

    public class EvtatixAdvertsStatus
    {
        public int status { get; set; }

        /// <summary>
        /// Typed as Object, so any value fits. Readers must cast it or check its runtime type
        /// before use.
        /// </summary>
        public Object result { get; set; }
    }
}
