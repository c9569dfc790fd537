// Stand-in for the Facebook C# SDK client. This build has no connection to Facebook's service:
// every call is refused. Get throws, and PostTaskAsync reports the refusal through
// PostCompleted (Error set) and returns a faulted task, so nothing is ever taken as posted.
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Facebook
{
    public class FacebookClient
    {
        public FacebookClient(string accessToken)
        {
        }

        public event EventHandler<FacebookApiEventArgs> PostCompleted;

        public event EventHandler<FacebookUploadProgressChangedEventArgs> UploadProgressChanged;

        public object Get(string path)
        {
            throw Refused(path);
        }

        public Task<object> PostTaskAsync(string path, object parameters)
        {
            Exception error = Refused(path);
            PostCompleted?.Invoke(this, new FacebookApiEventArgs(error, false, null));
            var tcs = new TaskCompletionSource<object>();
            tcs.SetException(error);
            return tcs.Task;
        }

        private static Exception Refused(string path)
        {
            return new InvalidOperationException("Facebook is not available in this build (stand-in): " + path + " refused.");
        }
    }

    public class FacebookApiEventArgs : AsyncCompletedEventArgs
    {
        public FacebookApiEventArgs(Exception error, bool cancelled, object userState)
            : base(error, cancelled, userState)
        {
        }
    }

    public class FacebookUploadProgressChangedEventArgs : EventArgs
    {
    }

    public class FacebookMediaObject
    {
        private byte[] _value;

        public string ContentType { get; set; }

        public string FileName { get; set; }

        public void SetValue(byte[] value)
        {
            _value = value;
        }
    }
}
