/*
 * Stores notice details in speedy.db, one LiteDB collection per notice type, named by the type
 * argument. Inserts skip ids already present, reads and counts page by Time around a before or
 * after cursor, and old records are removed by a cutoff. Each method opens and closes its own
 * database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LiteDB;
using EvvaZo.Speedy.Protocol.Model.Data;
using EvvaZo.Speedy.Protocol.Physical;

namespace EvvaZo.Speedy.Physical
{
    public class NoticeDetailDataAccess : INoticeDetailDataAccess
    {
        public void BatchInsertIfNotExist(string type, List<NoticeDetail> noticeDetails)
        {
            using (var database = new LiteDatabase(EvvaZoSpeedyConfig.Instance.MainDbConnectionString))
            {
                var collection = database.GetCollection<NoticeDetail>(type);

                foreach (var noticeDetail in noticeDetails)
                {
                    // The existence check runs per item, so an id already stored keeps its first
                    // copy, and a later duplicate in the same list is skipped too, because the
                    // first one has been inserted by then.
                    if (!collection.Exists(x => x.Id.Equals(noticeDetail.Id)))
                    {
                        collection.Insert(noticeDetail);
                    }
                }

                // Ensures the Time index used by the Time-based counts, queries and deletes exists
                // once the batch is in.
                collection.EnsureIndex(x => x.Time);
            }
        }

        public void BatchUpdateToRead(string type, List<int> ids)
        {
            using (var database = new LiteDatabase(EvvaZoSpeedyConfig.Instance.MainDbConnectionString))
            {
                var collection = database.GetCollection<NoticeDetail>(type);

                foreach (var id in ids)
                {
                    // Each id is expected to exist in this collection; records are read and
                    // written back one at a time.
                    var update = collection.FindById(id);

                    update.IsRead = true;

                    collection.Update(update);
                }
            }
        }

        /// <summary>
        /// When both cursors are given, before wins and after is ignored; with neither, every
        /// record of the type is counted. Comparisons are strict, so a record at the cursor time
        /// itself is not counted.
        /// </summary>
        public int CountBy(string type, DateTime? before, DateTime? after)
        {
            using (var database = new LiteDatabase(EvvaZoSpeedyConfig.Instance.MainDbConnectionString))
            {
                var collection = database.GetCollection<NoticeDetail>(type);

                if (before.HasValue)
                {
                    return collection.Count(x => x.Time < before.Value);
                }

                if (after.HasValue)
                {
                    return collection.Count(x => x.Time > after.Value);
                }

                return collection.Count();
            }
        }

        /// <summary>
        /// Uses the same precedence as CountBy, before over after, but returns null rather than
        /// every record when neither cursor is given.
        /// </summary>
        public List<NoticeDetail> QueryBy(string type, DateTime? before, DateTime? after, int limit)
        {
            using (var database = new LiteDatabase(EvvaZoSpeedyConfig.Instance.MainDbConnectionString))
            {
                var collection = database.GetCollection<NoticeDetail>(type);

                if (before.HasValue)
                {
                    // Takes the newest limit items before before in descending Time order, then
                    // reorders them ascending. Example: with limit 20, this gives the 20 latest
                    // older notices, oldest first.
                    return collection.Query().Where(x => x.Time < before.Value).OrderByDescending(x => x.Time).Limit(limit).ToList().OrderBy(x => x.Time).ToList();
                }

                if (after.HasValue)
                {
                    // Returns at most limit records with Time strictly after the cursor, skipping
                    // none.
                    return collection.Find(Query.GT("Time", after.Value), 0, limit).ToList();
                }
            }

            return null;
        }

        public NoticeDetail ExtractLastBy(string type)
        {
            using (var database = new LiteDatabase(EvvaZoSpeedyConfig.Instance.MainDbConnectionString))
            {
                var collection = database.GetCollection<NoticeDetail>(type);

                // Reads the Time index in descending order and takes one record, so this is the
                // newest notice, or null for an empty collection.
                return collection.Find(Query.All("Time", Query.Descending), 0, 1).SingleOrDefault();
            }
        }

        public void DeleteBy(string type, DateTime before)
        {
            using (var database = new LiteDatabase(EvvaZoSpeedyConfig.Instance.MainDbConnectionString))
            {
                var collection = database.GetCollection<NoticeDetail>(type);

                // The cutoff is strict: records exactly at before are kept.
                collection.DeleteMany(x => x.Time < before);
            }
        }
    }
}
