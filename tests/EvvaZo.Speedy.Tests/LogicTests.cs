/*
 * Tests the logic layer without a server. CannedRestHelper takes the place of the HTTP layer, so
 * NoticeService, the exception-intercepting token decorator and the ChannelType extensions all run
 * against a fixed body or a thrown error. xUnit builds a new instance for each test, so the
 * constructor clears the main database before every test and stored notices never carry over.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using EvvaZo.Speedy.Logic;
using EvvaZo.Speedy.Physical;
using EvvaZo.Speedy.Protocol.Extensions;
using EvvaZo.Speedy.Protocol.Model.Data;
using EvvaZo.Speedy.Protocol.Physical;
using Newtonsoft.Json;
using RestSharp;
using Xunit;

namespace EvvaZo.Speedy.Tests
{
    public class LogicTests
    {
        /// <summary>
        /// Answers every GET with the given body, or throws the given error.
        /// </summary>
        private class CannedRestHelper : IRestHelper
        {
            /// <summary>
            /// JSON returned as the content of every response; ignored while Error is set.
            /// </summary>
            public string Body;
            /// <summary>
            /// When set, Error takes precedence over Body, and every call throws it instead of
            /// answering.
            /// </summary>
            public Exception Error;

            /// <summary>
            /// The status is OK in every case, so services see only the canned content.
            /// </summary>
            public IRestResponse Get(string resource) => Error != null ? throw Error : new RestResponse { StatusCode = HttpStatusCode.OK, Content = Body };
            /// <summary>
            /// Post, Patch and Delete forward to Get, so every verb and resource gets the same
            /// answer and request bodies are ignored.
            /// </summary>
            public IRestResponse Post(string resource, object body) => Get(resource);
            public IRestResponse Patch(string resource, object body) => Get(resource);
            public IRestResponse Delete(string resource) => Get(resource);
        }

        public LogicTests()
        {
            // Empties the main database so notices stored by an earlier test don't change what
            // this one reads.
            new ConfigurationDataAccess().DeleteMainDb();
        }

        /// <summary>
        /// Only the Skyrocket and Treasure channels prune long lines; the other three keep the
        /// content byte for byte.
        /// </summary>
        [Theory]
        [InlineData(ChannelType.飆股通知, true)]
        [InlineData(ChannelType.百寶箱通知, true)]
        [InlineData(ChannelType.社團通知, false)]
        [InlineData(ChannelType.停損停利通知, false)]
        [InlineData(ChannelType.好康通知, false)]
        public void LinesWithMoreThan25LinksArePrunedOnTheScreeningChannelsOnly(ChannelType channelType, bool pruned)
        {
            var configuration = new ConfigurationDataAccess();
            // The stored key ends up as the key query value of the "more results" link.
            configuration.UpsertUserKey("key");
            // Thirty links, five over the 25 that pruning keeps.
            var links = string.Join("、", Enumerable.Range(1, 30).Select(i => $"<a href=\"/s/{i}\">{i}</a>"));
            var content = "header\r\n結果：" + links + "\r\n<a href=\"/one\">one</a>";
            var rest = new CannedRestHelper { Body = JsonConvert.SerializeObject(new[] { new NoticeDetail { Id = 7, Content = content, Time = DateTime.Now } }) };
            var service = new NoticeService(rest, configuration, new NoticeDetailDataAccess());

            var stored = service.GetUnreadsBy(channelType).Value.Single().Content;

            // Pruning keeps links 1 to 25, appends "、..." and then a right-aligned link back to
            // notice 7 at paragraph 1.
            var kept = string.Join("、", Enumerable.Range(1, 25).Select(i => $"<a href=\"/s/{i}\">{i}</a>"));
            // Pruned lines are rejoined with Environment.NewLine, even though the input used
            // "\r\n".
            var expected = string.Join(Environment.NewLine,
                "header",
                $"結果：{kept}、...<p style=\"text-align:right;\"><big><b><a href=\"{configuration.BaseApiUrl}{channelType.GetResource()}/7?paragraph=1&key=key\">顯示更多結果</a></b></big></p>",
                "<a href=\"/one\">one</a>");
            Assert.Equal(pruned ? expected : content, stored);
            // GetLastBy must give back exactly the text GetUnreadsBy returned.
            Assert.Equal(stored, service.GetLastBy(channelType).Value.Content);
        }

        [Fact]
        public void DecoratorTurnsAThrownErrorIntoAFailedResultWithTheInnerMessage()
        {
            // Every REST call now throws before any response exists.
            var rest = new CannedRestHelper { Error = new InvalidOperationException("boom") };

            // The arguments don't matter because the first REST call throws.
            var result = new TokenServiceWithExceptionInterception(new TokenService(rest)).Modify("t", "d", "k");

            Assert.True(result.IsFailure);
            Assert.False(result.IsSuccess);
            // The failed result carries the exception's message verbatim.
            Assert.Equal("boom", result.Message);
        }

        [Fact]
        public void ChannelTypesMapToNamesTopicsAndResources()
        {
            // Expected name, push topic and REST resource for each channel.
            var expected = new Dictionary<ChannelType, (string Name, string Topic, string Resource)>
            {
                [ChannelType.飆股通知] = ("Skyrocket", "com.evvazo.speedy.skyrocket", "/speedy/skyrocket"),
                [ChannelType.百寶箱通知] = ("Treasure", "com.evvazo.speedy.treasure", "/speedy/treasure"),
                [ChannelType.社團通知] = ("Club", "com.evvazo.speedy.club", "/speedy/club"),
                [ChannelType.停損停利通知] = ("LossAndProfit", "com.evvazo.speedy.lossandprofit", "speedy/loss-and-profit"),
                [ChannelType.好康通知] = ("Goodies", "com.evvazo.speedy.goodies", "/speedy/goodies"),
            };

            foreach (var pair in expected)
            {
                Assert.Equal(pair.Value.Name, pair.Key.GetTypeName());
                // A topic maps back to its channel.
                Assert.Equal(pair.Key, pair.Value.Topic.GetChannelType());
                Assert.Equal(pair.Value.Resource, pair.Key.GetResource());
            }

            // Topic lookup is case-sensitive: a capitalised segment matches no channel.
            Assert.Throws<ArgumentOutOfRangeException>(() => "com.evvazo.speedy.Club".GetChannelType());
            // A value outside the enum throws instead of giving a default name.
            Assert.Throws<ArgumentOutOfRangeException>(() => ((ChannelType)9).GetTypeName());
        }
    }
}
