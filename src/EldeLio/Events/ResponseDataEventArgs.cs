/*
 * Event payload carrying an integer HTTP status and a typed response body, with helpers to test
 * for success and to build a user-facing status message.
 */
using System;
using System.Text;
namespace EldeLio.Events
{
    //-----------------------------------------------------------------------------------
    public class ResponseDataEventArgs<T> : EventArgs
    {
        public int StatusCode { get; private set; }
        public T Response { get; private set; }
        
        public ResponseDataEventArgs(int statusCode, T response)
        {
            StatusCode= statusCode;
            Response= response;
        }

        /// <summary>
        /// Only status 200 counts as success; any other 2xx code is treated as a failure here.
        /// </summary>
        public bool IsHttpSuccess() { return StatusCode == 200; } // OK
        public string GetStatusCodeMessage()
        {
            StringBuilder sb= new StringBuilder();
            switch (StatusCode)
            {
            // A status of -1 gets the connection-failure wording; every other code, including 200,
            // falls through to the generic request-failed text.
            case -1:
                sb.AppendFormat("Unable to connect \n\nHTTP status code: {0}", StatusCode);
                break;

            default:
                sb.AppendFormat("Request failed \n\nHTTP status code: {0}", StatusCode);
                break;
            }
            return sb.ToString();
        }
    }
}
