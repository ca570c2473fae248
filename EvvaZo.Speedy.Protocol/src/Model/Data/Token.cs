/*
 * Pairs a token value with the time it was created. The constructor sets both, and both can still
 * be set afterwards.
 */
using System;

namespace EvvaZo.Speedy.Protocol.Model.Data
{
    public class Token
    {
        public Token(string value, DateTime createdTime)
        {
            Value = value;
            CreatedTime = createdTime;
        }

        public string Value { get; set; }
        public DateTime CreatedTime { get; set; }
    }
}
