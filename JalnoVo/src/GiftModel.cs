/*
 * Holds a gift ticket's IDs, type, present item, barcode and par value, plus an Items list that
 * stays null until assigned.
 */
using System;
using System.Collections.Generic;

namespace JalnoVo
{
    public class GiftModel
    {
        public String GiftTicketId;
        public String GiftClsId;
        public String GiftTicketType;
        public String PresentItem;
        public String PresentBarcode;
        public Double ParValue;
        public List<String> Items;
    }}
