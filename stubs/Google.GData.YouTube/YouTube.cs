// Stand-in for the Google Data API client for YouTube (sign-in and video upload). This build has
// no connection to Google's service: signing in and uploading are refused with an exception, so
// no caller ever takes a login or an upload as done.
using System;
using System.Collections.Generic;
using Google.GData.Client;
using Google.GData.Extensions.MediaRss;

namespace Google.GData.Client
{
    public class MediaFileSource
    {
        public MediaFileSource(string fileName, string contentType)
        {
        }
    }
}

namespace Google.GData.Extensions.MediaRss
{
    public class MediaCategory
    {
        public MediaCategory(string value, string scheme)
        {
        }
    }
}

namespace Google.GData.YouTube
{
    public static class YouTubeNameTable
    {
        public const string CategorySchema = "http://gdata.youtube.com/schemas/2007/categories.cat";
    }

    public class YouTubeService
    {
        public YouTubeService(string applicationName)
        {
        }

        public void setUserCredentials(string userName, string password)
        {
        }

        public string QueryClientLoginToken()
        {
            throw new InvalidOperationException("YouTube sign-in is not available in this build (stand-in).");
        }
    }
}

namespace Google.YouTube
{
    public class YouTubeRequestSettings
    {
        public YouTubeRequestSettings(string applicationName, string developerKey, string userName, string password)
        {
        }

        public int Timeout { get; set; }
    }

    public class YouTubeRequest
    {
        public YouTubeRequest(YouTubeRequestSettings settings)
        {
        }

        public Video Upload(Video video)
        {
            throw new InvalidOperationException("YouTube upload is not available in this build (stand-in).");
        }
    }

    public class Video
    {
        public string Id { get; set; }

        public string Title { get; set; }

        public string Description { get; set; }

        public string Keywords { get; set; }

        public bool Private { get; set; }

        public List<MediaCategory> Tags { get; } = new List<MediaCategory>();

        public MediaFileSource MediaSource { get; set; }
    }
}
