/*
 * Pairs a VIP photo entity with raw bytes held in Str.
 */
using System;
using ElleRio.BaseInfo;

namespace ElleRio.Api
{
    public class UpdateVipPhotoInfoRequest
    {
        public VipPhotoEntity VipPhoto { get; set; }
        public Byte[] Str { get; set; }
    }
}
