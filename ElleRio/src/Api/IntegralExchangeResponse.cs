/*
 * Exchange result made of a Boolean outcome and a list of gift strings.
 */
using System;
using System.Collections.Generic;

namespace ElleRio.Api
{
    public class IntegralExchangeResponse
    {
        public Boolean Result { get; set; }

        public List<string> GiftList { get; set; }


    }
}
