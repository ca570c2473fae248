/*
 * Converts between the five channel kinds and their string forms: a type name, a push topic key
 * and a resource path. Each mapping is a plain switch. Any value outside the listed cases throws
 * ArgumentOutOfRangeException, so adding a channel means adding a case to all three methods.
 */
using System;
using EvvaZo.Speedy.Protocol.Model.Data;

namespace EvvaZo.Speedy.Protocol.Extensions
{
    public static class ChannelTypeExtension
    {
        public static string GetTypeName(this ChannelType me)
        {
            // Returns the PascalCase name of a channel, so 停損停利通知 gives "LossAndProfit". An
            // integer cast to ChannelType beyond the five members falls to the default case and
            // throws.
            switch (me)
            {
                case ChannelType.飆股通知:
                    return "Skyrocket";
                case ChannelType.百寶箱通知:
                    return "Treasure";
                case ChannelType.社團通知:
                    return "Club";
                case ChannelType.停損停利通知:
                    return "LossAndProfit";
                case ChannelType.好康通知:
                    return "Goodies";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Maps a push topic key back to its channel. The match is exact and case-sensitive, so
        /// "com.evvazo.speedy.Club" throws.
        /// </summary>
        public static ChannelType GetChannelType(this string me)
        {
            // A null key also reaches the default case and throws. Each accepted key is the
            // matching GetTypeName value, lowercased, after the "com.evvazo.speedy." prefix; for
            // example, "Skyrocket" pairs with "com.evvazo.speedy.skyrocket".
            switch (me)
            {
                case "com.evvazo.speedy.club":
                    return ChannelType.社團通知;
                case "com.evvazo.speedy.skyrocket":
                    return ChannelType.飆股通知;
                case "com.evvazo.speedy.treasure":
                    return ChannelType.百寶箱通知;
                case "com.evvazo.speedy.goodies":
                    return ChannelType.好康通知;
                case "com.evvazo.speedy.lossandprofit":
                    return ChannelType.停損停利通知;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static string GetResource(this ChannelType me)
        {
            // Gives the resource path for a channel; for example, 社團通知 yields "/speedy/club".
            switch (me)
            {
                case ChannelType.飆股通知:
                    return "/speedy/skyrocket";
                case ChannelType.百寶箱通知:
                    return "/speedy/treasure";
                case ChannelType.社團通知:
                    return "/speedy/club";
                case ChannelType.停損停利通知:
                    return "speedy/loss-and-profit";
                case ChannelType.好康通知:
                    return "/speedy/goodies";
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
