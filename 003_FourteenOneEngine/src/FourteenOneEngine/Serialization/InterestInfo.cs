/*
 * A serializable payload that holds a creation time, a sender IP address and an interest flag.
 */
using System;
using System.Net;

namespace FourteenOneEngine.Serialization
{
    [Serializable]
    public class InterestInfo
    {
        public DateTime CreationTime { get; set; }
        public IPAddress IpAddfressFrom { get; set; }
        public bool IsInterested { get; set; }
    }
}
