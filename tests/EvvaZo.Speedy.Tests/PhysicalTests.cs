/*
 * Tests NoticeDetailDataAccess and ConfigurationDataAccess directly against the on-disk databases,
 * with no server. xUnit builds a new instance per test, so the constructor clears the main
 * database before each one. Notices builds notices whose Time is Start plus Id minutes, so Id
 * order equals time order and every bound can be named as a minute offset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using EvvaZo.Speedy.Physical;
using EvvaZo.Speedy.Protocol.Model.Data;
using Xunit;

namespace EvvaZo.Speedy.Tests
{
    public class PhysicalTests
    {
        private static readonly DateTime Start = new DateTime(2026, 1, 1, 9, 0, 0);

        /// <summary>
        /// Every access object opens the same database files, so this one sees what
        /// ConfigurationDataAccess deletes.
        /// </summary>
        private readonly NoticeDetailDataAccess notices = new NoticeDetailDataAccess();

        public PhysicalTests()
        {
            new ConfigurationDataAccess().DeleteMainDb();
        }

        /// <summary>
        /// For example Notices(3) gives Ids 1 to 3 at Start plus 1, 2 and 3 minutes.
        /// </summary>
        private static List<NoticeDetail> Notices(int count, int firstId = 1) =>
            Enumerable.Range(firstId, count).Select(i => new NoticeDetail { Id = i, Title = "t" + i, Time = Start.AddMinutes(i) }).ToList();

        [Fact]
        public void InsertIfNotExistKeepsTheStoredReadFlag()
        {
            // The second batch repeats Ids 1 to 3; only Id 4 is added, and Id 2 keeps the read
            // flag set in between.
            notices.BatchInsertIfNotExist("Club", Notices(3));
            notices.BatchUpdateToRead("Club", new List<int> { 2 });
            notices.BatchInsertIfNotExist("Club", Notices(4));

            // A bound one day later includes all four notices.
            var stored = notices.QueryBy("Club", Start.AddDays(1), null, 10);

            Assert.Equal(new[] { 1, 2, 3, 4 }, stored.Select(x => x.Id));
            Assert.Equal(new[] { false, true, false, false }, stored.Select(x => x.IsRead));
            // Notices are kept per channel, so another channel sees none.
            Assert.Empty(notices.QueryBy("Goodies", Start.AddDays(1), null, 10));
        }

        [Fact]
        public void QueryByBeforeTakesTheNewestOlderOnesOldestFirstAndAfterTheOldestNewerOnes()
        {
            // Inserted newest first, to show that result order doesn't follow insertion order.
            notices.BatchInsertIfNotExist("Club", Notices(30).OrderByDescending(x => x.Id).ToList());

            // Before minute 20 leaves Ids 1 to 19; the newest 10 are Ids 10 to 19, returned oldest
            // first.
            Assert.Equal(Enumerable.Range(10, 10), notices.QueryBy("Club", Start.AddMinutes(20), null, 10).Select(x => x.Id));
            // After minute 20 leaves Ids 21 to 30; the oldest 10 of those are returned.
            Assert.Equal(Enumerable.Range(21, 10), notices.QueryBy("Club", null, Start.AddMinutes(20), 10).Select(x => x.Id));
            // Only Ids 29 and 30 are newer than minute 28, so fewer than the limit come back.
            Assert.Equal(new[] { 29, 30 }, notices.QueryBy("Club", null, Start.AddMinutes(28), 10).Select(x => x.Id));
            // With neither bound the result is null, not an empty list.
            Assert.Null(notices.QueryBy("Club", null, null, 10));
            Assert.Equal(30, notices.ExtractLastBy("Club").Id);
        }

        [Fact]
        public void CountByHonoursBeforeThenAfterThenAll()
        {
            notices.BatchInsertIfNotExist("Club", Notices(10));

            // When both bounds are given, only before applies: Ids 1 to 4 count, whereas applying
            // both would give 3.
            Assert.Equal(4, notices.CountBy("Club", Start.AddMinutes(5), Start.AddMinutes(1)));
            // After minute 5 counts Ids 6 to 10.
            Assert.Equal(5, notices.CountBy("Club", null, Start.AddMinutes(5)));
            Assert.Equal(10, notices.CountBy("Club", null, null));
        }

        [Fact]
        public void DeleteByRemovesOnlyOlderNotices()
        {
            notices.BatchInsertIfNotExist("Club", Notices(10));

            // Deletes notices strictly older than minute 4: Ids 1 to 3 go and 7 remain, starting
            // at Id 4.
            notices.DeleteBy("Club", Start.AddMinutes(4));

            Assert.Equal(7, notices.CountBy("Club", null, null));
            Assert.Equal(4, notices.QueryBy("Club", null, Start, 10).First().Id);
        }

        [Fact]
        public void KeyAndTokenStayInConfigDbThroughDeleteMainDb()
        {
            var configuration = new ConfigurationDataAccess();
            // Upserting twice keeps only the latest key.
            configuration.UpsertUserKey("first");
            configuration.UpsertUserKey("key");
            configuration.UpsertToken(new Token("token", Start));
            notices.BatchInsertIfNotExist("Club", Notices(1));

            // Deletes notices but not the key or token, which live in the configuration database.
            configuration.DeleteMainDb();

            Assert.Equal("key", configuration.ExtractUserKey());
            Assert.Equal("token", configuration.ExtractToken().Value);
            Assert.Equal(Start, configuration.ExtractToken().CreatedTime);
            Assert.Equal(0, notices.CountBy("Club", null, null));

            configuration.DeleteUserKey();
            Assert.Null(configuration.ExtractUserKey());
        }
    }
}
