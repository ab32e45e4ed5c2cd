/*
 * Settings for sending gifts when a card is opened: an enable flag, message way and template, and
 * the gift list.
 */
using PelmeRa.Model.Vip;
using System.Collections.Generic;

namespace PelmeRa.Web.Models.Promotion
{
    public class PMOpenCardSendGift
    {
        public bool IsEnable { get; set; }

        public string SendMessageWay { get; set; }

        public string MessageTemplate { get; set; }

        public List<RechargeSchemeGift> Gifts { get; set; }
    }
}
