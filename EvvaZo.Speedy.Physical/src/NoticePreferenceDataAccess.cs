/*
 * Keeps notice preferences in the NoticePreference collection of speedy.db, using ChannelType as
 * the document id, so each channel has at most one stored preference, which every upsert replaces.
 */
using System.Collections.Generic;
using System.Linq;
using LiteDB;
using EvvaZo.Speedy.Protocol.Model.Data;
using EvvaZo.Speedy.Protocol.Physical;

namespace EvvaZo.Speedy.Physical
{
    public class NoticePreferenceDataAccess : INoticePreferenceDataAccess
    {
        public void BatchUpsert(List<NoticePreference> preferences)
        {
            using (var database = new LiteDatabase(EvvaZoSpeedyConfig.Instance.MainDbConnectionString))
            {
                var collection = database.GetCollection<NoticePreference>();

                foreach (var preference in preferences)
                {
                    // If the list holds two preferences for one channel, the later one overwrites
                    // the earlier.
                    collection.Upsert(preference.ChannelType, preference);
                }
            }
        }

        public List<NoticePreference> QueryAll()
        {
            using (var database = new LiteDatabase(EvvaZoSpeedyConfig.Instance.MainDbConnectionString))
            {
                // Returns every channel's preference; an empty collection gives an empty list.
                return database.GetCollection<NoticePreference>().FindAll().ToList();
            }
        }

        public void Upsert(NoticePreference preference)
        {
            using (var database = new LiteDatabase(EvvaZoSpeedyConfig.Instance.MainDbConnectionString))
            {
                database.GetCollection<NoticePreference>().Upsert(preference.ChannelType, preference);
            }
        }
    }
}
