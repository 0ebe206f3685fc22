/*
 * Posts a UTF-8 JSON body with HttpWebRequest and turns both success and error-status replies into
 * a status code plus body text. Every other failure becomes 0.
 */
namespace UserTools
{
    using System;
    using System.IO;
    using System.Net;
    using System.Text;

    public class HttpClient
    {
        /// 以 JSON 提交 body，返回 HTTP 状态码和响应内容；没有服务器应答时返回 0 和 ""
        public int Post(string url, string body, out string response)
        {
            response = "";
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "POST";
                request.ContentType = "application/json";
                byte[] data = Encoding.UTF8.GetBytes(body);
                using (Stream stream = request.GetRequestStream())
                {
                    stream.Write(data, 0, data.Length);
                }
                HttpWebResponse reply;
                try
                {
                    // GetResponse throws WebException for 4xx and 5xx statuses. The filter below
                    // catches only those that carry a response, so refused connections and
                    // timeouts fall through to the outer catch.
                    reply = (HttpWebResponse)request.GetResponse();
                }
                catch (WebException ex) when (ex.Response != null)
                {
                    // 错误状态码同样返回其内容
                    reply = (HttpWebResponse)ex.Response;
                }
                // Disposes the response whether it came from GetResponse or from the exception.
                using (reply)
                using (StreamReader reader = new StreamReader(reply.GetResponseStream(), Encoding.UTF8))
                {
                    response = reader.ReadToEnd();
                    return (int)reply.StatusCode;
                }
            }
            catch (Exception)
            {
                // Reached for a malformed or unsupported URL, a failed connection with no reply,
                // or an error while writing or reading the streams.
                response = "";
                return 0;
            }
        }
    }
}
