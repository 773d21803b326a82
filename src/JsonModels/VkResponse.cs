/*
 * Mirrors a VK wall response for JSON binding, using lower-case property names that follow the API
 * fields, and adds helpers that prepare posts for display. Response.GetItems keeps the posts that
 * have text. Each NewsItem builds its wall link, a local date, a relative-day label, and an image.
 * The image comes either from a stored Base64 string or from a default bitmap passed in.
 * ExistsImage starts as true, so a post uses ImageBase64 unless that flag is cleared.
 */
using Launcher.Extension.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media.Imaging;

namespace Launcher.Extension.JsonModels
{
    public class VkResponse
    {
        public Response response { get; set; }

        public class Attachment
        {
            public string type { get; set; }
            public Photo photo { get; set; }
        }
        public class Photo
        {
            public int album_id { get; set; }
            public int date { get; set; }
            public int id { get; set; }
            public int owner_id { get; set; }
            public string access_key { get; set; }
            public int post_id { get; set; }
            public List<Size> sizes { get; set; }
            public string text { get; set; }
            public int user_id { get; set; }
        }

        public class Comments
        {
            public int can_post { get; set; }
            public int count { get; set; }
            public bool groups_can_post { get; set; }
        }
        public class NewsItem
        {
            public int id { get; set; }
            public int from_id { get; set; }
            public int owner_id { get; set; }
            public int date { get; set; }
            public int marked_as_ads { get; set; }
            public string post_type { get; set; }
            public string text { get; set; }
            public int is_pinned { get; set; }
            public List<Attachment> attachments { get; set; }
            public string hash { get; set; }
            public bool? zoom_text { get; set; }

            /// <summary>
            /// Not set from the response itself in this code; it starts true and drives both
            /// IsHaveImage and GetImage.
            /// </summary>
            public bool ExistsImage { get; set; } = true;
            public string ImageBase64 { get; set; }

            public string GetLink()
            {
                int clubId = Math.Abs(owner_id);

                return $"https://vk.com/club{clubId}?w=wall-{clubId}_{id}";
            }

            public bool HasTitle()
            {
                return !string.IsNullOrEmpty(GetTitle());
            }

            public string GetTitle()
            {
                return "";
            }

            public DateTime GetDateTime()
            {
                // The date is in Unix seconds, shown in local time as GetTimeName measures it.
                return DateTimeOffset.FromUnixTimeSeconds(date).LocalDateTime;
            }
            /// <summary>
            /// Compares against DateTime.Now, so it expects a local time such as GetDateTime
            /// returns. Ages under 24 hours give "Сегодня", 24 to 48 hours inclusive give "Вчера",
            /// and over 48 up to 72 give "Позавчера". For example, 30 hours gives "Вчера" and 60
            /// gives "Позавчера". A future date has negative hours and counts as today.
            /// </summary>
            public string GetTimeName(DateTime date)
            {
                // Posts older than 72 hours get an empty label.
                var res = DateTime.Now - date;

                if (res.TotalHours < 24)
                {
                    return "Сегодня";
                }
                else if((res.TotalHours >= 24 && res.TotalHours <= 48))
                {
                    return "Вчера";
                }
                else if((res.TotalHours > 48) && (res.TotalHours <= 72))
                {
                    return "Позавчера";
                }
                else
                {
                    return "";
                }
            }

            /// <summary>
            /// Applies the same empty-text test that Response.GetItems uses to filter posts.
            /// </summary>
            public bool IsHaveText()
            {
                if (string.IsNullOrEmpty(text))
                {
                    return false;
                }

                return true;
            }


            /// <summary>
            /// ExistsImage decides first. Photo attachments are checked only when it is false, and
            /// a null attachment list then means no image.
            /// </summary>
            public bool IsHaveImage()
            {
                if (this.ExistsImage)
                {
                    return true;
                }

                if (attachments == null)
                {
                    return false;
                }

                return this.attachments.Any(x => x.type == "photo");
            }

            /// <summary>
            /// Falls back to the given bitmap only when ExistsImage is false; otherwise ImageBase64
            /// goes to ImageConverter.LoadImage.
            /// </summary>
            public BitmapSource GetImage(System.Drawing.Bitmap defaultImage)
            {
                if (!this.ExistsImage)
                {
                    return ImageConverter.ToBitmapSource(defaultImage);
                }

                return ImageConverter.LoadImage(this.ImageBase64);
            }
        }

        public class Response
        {
            public int count { get; set; }

            public List<NewsItem> items { get; set; }

            /// <summary>
            /// Keeps the API order and drops posts whose text is null or empty; items must not be
            /// null.
            /// </summary>
            public List<NewsItem> GetItems()
            {
                return items.Where(x => !string.IsNullOrEmpty(x.text)).ToList();
            }
        }

        /// <summary>
        /// One stored rendition of a photo, with its dimensions, a type label and its URL.
        /// </summary>
        public class Size
        {
            public int height { get; set; }
            public string type { get; set; }
            public int width { get; set; }
            public string url { get; set; }
        }
    }
}
