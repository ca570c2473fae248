/*
 * Plain data holder for an expiration entry. Date is nullable, so an entry may carry no date at
 * all.
 */
using System;

namespace EvvaZo.Speedy.Protocol.Model.Data
{
    public class Expiration
    {
        public string Name { get; set; }

        public string Avatar { get; set; }

        public DateTime? Date { get; set; }

        public string Url { get; set; }

        public string ProductId { get; set; }
    }
}
