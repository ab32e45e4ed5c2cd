/*
 * Carries one user record as a data contract, including its dates and flags, along with the list
 * of function entries attached to it. The UserFuncs list is serialized inside the same object, so
 * a user and its function rights travel together in one message.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace ElleRio.BaseInfo
{
    [DataContract]
    public class UserEntity
    {
        [DataMember]
        public string Id { get; set; }
        [DataMember]
        public string Password { get; set; }
        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string CustomerId { get; set; }
        [DataMember]
        public string Title { get; set; }
        [DataMember]
        public string TitleName { get; set; }
        [DataMember]
        public string SerialId { get; set; }
        [DataMember]
        public string Tel { get; set; }
        /// <summary>
        /// FirstDate, LastDate and ValidDate are non-nullable DateTime, so when unset they hold
        /// DateTime.MinValue.
        /// </summary>
        [DataMember]
        public DateTime FirstDate { get; set; }
        [DataMember]
        public DateTime LastDate { get; set; }
        [DataMember]
        public string ValidFlag { get; set; }
        [DataMember]
        public string Memo { get; set; }
        [DataMember]
        public string ProductId { get; set; }
        [DataMember]
        public DateTime ValidDate { get; set; }
        [DataMember]
        public string OSType { get; set; }

        /// <summary>
        /// Nothing here creates the list, so UserFuncs stays null until it is assigned or filled by
        /// deserialization; callers should check for null before iterating.
        /// </summary>
        [DataMember]
        public List<UserFuncEntity> UserFuncs { get; set; }
    }
}
