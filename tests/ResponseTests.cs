using Launcher.Extension.Enums;
using Launcher.Extension.Exceptions;
using Launcher.Extension.JsonModels;
using System;
using System.Collections.Generic;
using Xunit;

namespace Launcher.Extension.Tests
{
    public class ResponseTests
    {
        [Fact]
        public void BanResponse_ReadsBackReasonWithSemicolonAndShiftedDate()
        {
            DateTime unban = new DateTime(2024, 1, 2, 12, 30, 0);
            ServerResponse response = ServerResponse.GetBanResponse("cheats; macros", unban);

            Assert.Equal(StatusCode.BAN, response.StatusCode);
            Assert.Equal("cheats; macros", response.Reason);
            Assert.Equal(unban.AddHours(3), response.DateTimeBan);
            Assert.Equal("02.01.2024 15:30", response.DateBan);
            Assert.Equal($"BAN:cheats; macros;{unban.Ticks}", response.ToString());
        }

        [Fact]
        public void OtherResponses_CarryTheirCodes()
        {
            Assert.Equal("OK:", ServerResponse.GetOkResponse().ToString());
            Assert.Equal("NotFoundUser:не найден", ServerResponse.GetNotFoundResponse().ToString());
            Assert.Equal(StatusCode.Error, ServerResponse.GetExceptionResponse("boom").StatusCode);
        }

        [Fact]
        public void TypedExceptions_ShowTheirTextThroughException()
        {
            Assert.Equal("(Need working steam) Отсуствует стим или не запущен.", ((Exception)new NoSteamException()).Message);
            Assert.Equal("Web server is not available", ((Exception)new WebServerNotAvailable()).Message);
            Assert.Equal("Game directory not found", ((Exception)new NoDirectoryGameException()).Message);
        }

        [Fact]
        public void NewsItems_DropEmptyPosts_LinkToTheWall_AndNameTheirDay()
        {
            var photo = new VkResponse.Attachment { type = "photo" };
            var post = new VkResponse.NewsItem { id = 45, owner_id = -123, text = "Вайп", ExistsImage = false, attachments = new List<VkResponse.Attachment> { photo } };
            var response = new VkResponse.Response { items = new List<VkResponse.NewsItem> { post, new VkResponse.NewsItem { text = "" } } };

            Assert.Equal(new[] { post }, response.GetItems());
            Assert.Equal("https://vk.com/club123?w=wall-123_45", post.GetLink());
            Assert.False(post.HasTitle());
            Assert.True(post.IsHaveText());
            Assert.True(post.IsHaveImage());
            Assert.False(new VkResponse.NewsItem { ExistsImage = false }.IsHaveImage());

            Assert.Equal("Сегодня", post.GetTimeName(DateTime.Now.AddHours(-1)));
            Assert.Equal("Вчера", post.GetTimeName(DateTime.Now.AddHours(-30)));
            Assert.Equal("Позавчера", post.GetTimeName(DateTime.Now.AddHours(-50)));
            Assert.Equal("", post.GetTimeName(DateTime.Now.AddHours(-100)));
        }
    }
}
