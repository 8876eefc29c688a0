/*
 * Records a failed FTP operation: the operation's name, the exception it raised and, with the
 * second constructor, the target Uri. Both constructors replace a null or empty method name with
 * "Unknown method"; any other name goes through GetMethodName, which returns it unchanged.
 */
using System;

namespace IntegrationsCommunication.FTP
{
    public class FTPClientException
    {
        public Exception ErrorException
        {
            get;
            set;
        }
        public string Method
        {
            get;
            set;
        }
        public Uri Uri
        {
            get;
            set;
        }
        public FTPClientException(string method, Exception ex)
        {
            if(string.IsNullOrEmpty(method))
                this.Method = "Unknown method";
            else
                this.Method = GetMethodName(method);
            this.ErrorException= ex;
        }
        public FTPClientException(string method, Exception ex, Uri uri)
        {
            if(string.IsNullOrEmpty(method))
                this.Method = "Unknown method";
            else
                this.Method = GetMethodName(method);
            this.ErrorException= ex;
            // Uri stays null when the two-argument constructor is used.
            this.Uri = uri;
        }

        public string GetMethodName(string method)
        {
            return method;
        }
    }
}
