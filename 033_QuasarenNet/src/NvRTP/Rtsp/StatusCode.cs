using System;

namespace Quasaren.Net.NvRTP.Rtsp
{
    /// <summary>
    /// RTSP status code (RFC 2326, 7.1.1). It converts to and from int both ways, so it compares
    /// with the named codes and with plain numbers alike.
    /// </summary>
    [Serializable]
    public struct StatusCode
    {
        private readonly int code;

        public StatusCode(int code)
        {
            this.code = code;
        }

        public static readonly StatusCode OK = 200;
        public static readonly StatusCode Unauthorized = 401;
        public static readonly StatusCode Forbidden = 403;
        public static readonly StatusCode NotFound = 404;
        public static readonly StatusCode MethodNotValidInThisState = 455;
        public static readonly StatusCode UnsupportedTransport = 461;
        public static readonly StatusCode InternalServerError = 500;
        public static readonly StatusCode NotImplemented = 501;

        public static implicit operator int(StatusCode status)
        {
            return status.code;
        }

        public static implicit operator StatusCode(int code)
        {
            return new StatusCode(code);
        }

        public string ReasonPhrase
        {
            get
            {
                switch (code)
                {
                    case 200: return "OK";
                    case 301: return "Moved Permanently";
                    case 302: return "Moved Temporarily";
                    case 400: return "Bad Request";
                    case 401: return "Unauthorized";
                    case 403: return "Forbidden";
                    case 404: return "Not Found";
                    case 405: return "Method Not Allowed";
                    case 454: return "Session Not Found";
                    case 455: return "Method Not Valid in This State";
                    case 461: return "Unsupported transport";
                    case 500: return "Internal Server Error";
                    case 501: return "Not Implemented";
                    case 503: return "Service Unavailable";
                    default: return "Status " + code;
                }
            }
        }

        public override bool Equals(object obj)
        {
            return obj is StatusCode && ((StatusCode)obj).code == code;
        }

        public override int GetHashCode()
        {
            return code;
        }

        public override string ToString()
        {
            return code.ToString();
        }
    }
}
