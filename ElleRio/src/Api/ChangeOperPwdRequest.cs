/*
 * Request carrying an operator id and the new password as strings.
 */
using System;
using System.Xml.Serialization;

namespace ElleRio.Api
{
    public class ChangeOperPwdRequest
    {
        public String OperId { get; set; }
        public String NewPW { get; set; }
    }
}
