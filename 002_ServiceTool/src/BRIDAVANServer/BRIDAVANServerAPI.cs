/*
 * Sends HTTP requests to a token server and a REST API. GetToken, or AuthorisationCheck when only
 * the login needs testing, posts form-encoded credentials to the TokenServerAddress setting. The
 * access_token it returns is then passed as the Authorization argument of POST, PUT, GET and
 * getLastConnection, which send it as a Bearer header. AuthorisationCheck, GetToken, POST and PUT
 * install AcceptValidCertificates as the process-wide certificate callback before connecting,
 * while GET and getLastConnection use whichever callback is already set. Every request has a
 * 10-second timeout, and HTTP failures come back as return values (false, an empty string or an
 * error entry) rather than as thrown WebExceptions.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;

namespace ServiceTool.BRIDAVANServer
{
    public class BRIDAVANServerAPI : Panel
    {
        /// <summary>
        /// Shared logger for every method here; request bodies, status lines, replies and exception
        /// details all go through it.
        /// </summary>
        private Logging.log LOG = new Logging.log("ConnectionTest");

        /// <summary>
        /// Try a login procedure to check the credentials
        /// </summary>
        /// <param name="username">Username for login attempt</param>
        /// <param name="password">Password for login attempt</param>
        /// <returns>True if the login succeeded</returns>
        public bool AuthorisationCheck(string username, string password)
        {
            try
            {
                LOG.Info("AuthorisationCheck: username = " + username + " - password = ******");
                // ServicePointManager's callback is process-wide, so setting it here also governs
                // every later HTTPS connection in the application, including those made by GET and
                // getLastConnection.
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(AcceptValidCertificates);
                System.Net.WebRequest tokenRequest = System.Net.WebRequest.Create(Properties.Settings.Default.TokenServerAddress);
                tokenRequest.Method = "POST";
                tokenRequest.Timeout = 10000;
                // Body of an OAuth2 password grant; UrlEncode stops characters such as & or = in
                // the credentials from splitting the form fields, e.g. the password a&b is sent as
                // a%26b.
                string post_data = "username=" + WebUtility.UrlEncode(username) + "&password=" + WebUtility.UrlEncode(password) + "&grant_type=password&client_id=YOUR_CLIENT_ID";
                byte[] byteArray = Encoding.UTF8.GetBytes(post_data);
                tokenRequest.ContentType = "application/x-www-form-urlencoded";
                tokenRequest.ContentLength = byteArray.Length;
                Stream dataStream = tokenRequest.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();
                // Login success is judged only by GetResponse returning: HttpWebRequest throws
                // WebException for 4xx/5xx statuses (e.g. 401 on bad credentials), which lands in
                // the catch and yields false; the body, including any token, is never read.
                WebResponse tokenResponse = tokenRequest.GetResponse();
                tokenResponse.Close();
            }
            catch(Exception ex)
            {
                LOG.Error(string.Format("AuthorisationCheck fail\r\nException: {0}\r\nStack: {1}", ex.Message, ex.StackTrace));
                return false; 
            }
            return true;
        }

        /// <summary>
        /// Try a login procedure with the authorization key to obtain a token
        /// </summary>
        /// <param name="username">Username for login attempt</param>
        /// <param name="password">Password for login attempt</param>
        /// <returns>Token if return not is empty</returns>
        public string GetToken(string username, string password)
        {
            // Stays empty unless a reply with an OK reason phrase carries an access_token, so
            // callers test for an empty string to detect failure.
            string token = "";
            try
            {
                LOG.Info("GetToken: username = " + username + " - password = ******");
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(AcceptValidCertificates);
                System.Net.WebRequest tokenRequest = System.Net.WebRequest.Create(Properties.Settings.Default.TokenServerAddress);
                tokenRequest.Method = "POST";
                tokenRequest.Timeout = 10000;
                string post_data = "username=" + WebUtility.UrlEncode(username) + "&password=" + WebUtility.UrlEncode(password) + "&grant_type=password&client_id=YOUR_CLIENT_ID";
                byte[] byteArray = Encoding.UTF8.GetBytes(post_data);
                tokenRequest.ContentType = "application/x-www-form-urlencoded";
                tokenRequest.ContentLength = byteArray.Length;
                Stream dataStream = tokenRequest.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();
                WebResponse tokenResponse = tokenRequest.GetResponse();
                dataStream = tokenResponse.GetResponseStream();
                StreamReader tokenReader = new StreamReader(dataStream);
                string responseFromServer = tokenReader.ReadToEnd();
                tokenReader.Close();
                dataStream.Close();
                tokenResponse.Close();

                // StatusDescription is the HTTP reason phrase, e.g. "OK" for 200; other 2xx
                // replies such as 201 Created fail the test below and leave the token empty.
                string statusDescription = ((HttpWebResponse)tokenResponse).StatusDescription;
                LOG.Info(statusDescription);
                if (statusDescription.Contains("OK"))
                {
                    // The JSON reply is read as a flat string-to-string map; a reply without an
                    // access_token key throws KeyNotFoundException, which the catch logs, and the
                    // token stays empty.
                    Dictionary<string, string> values = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseFromServer);
                    token = values["access_token"];
                }

            }
            catch (Exception ex)
            {
                LOG.Error(string.Format("GetToken fail\r\nException: {0}\r\nStack: {1}", ex.Message, ex.StackTrace));
            }
            return token;
        }

        /// <summary>
        /// Sends the POST request with the composed JSON file
        /// </summary>
        /// <param name="url">Address of the request</param>
        /// <param name="variables">Name and value pairs for the JSON body</param>
        /// <param name="Authorization">Bearer token</param>
        /// <returns></returns>
        public bool POST(string url, string[,] variables, string Authorization)
        {
            bool success = false;
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(AcceptValidCertificates);
                LOG.Info("POST: " + url);
                WebRequest request = WebRequest.Create(url);
                request.Method = "POST";
                request.Timeout = 10000;
                // The body stays an empty string when variables has no rows, so the request goes
                // out with ContentLength 0.
                string post_data = "";
                if (variables.GetLength(0) > 0)
                {
                    post_data += "{";
                    for (int i = 0; i < variables.GetLength(0); i++)
                    {
                        // A row is skipped when its name or its value is null or empty, so if
                        // every row is skipped the body is just {}.
                        if (!string.IsNullOrEmpty(variables[i, 0]) && !string.IsNullOrEmpty(variables[i, 1]))
                        {
                            // A comma is added only once something follows the opening brace; e.g.
                            // rows {a,1}, {"",x}, {b,2} produce {"a" : "1","b" : "2"}, and every
                            // value is sent as a JSON string.
                            if (post_data != "{") post_data += ",";
                            post_data = post_data + "\"" + variables[i, 0] + "\" : \"" + variables[i, 1] + "\"";
                        }
                    }
                    post_data += "}";
                    LOG.Info("POST Data: " + post_data);
                }

                byte[] byteArray = Encoding.UTF8.GetBytes(post_data);
                request.ContentType = "application/json";
                request.Headers.Add("Authorization","Bearer "+ Authorization);
                request.ContentLength = byteArray.Length;
                // GetRequestStream starts sending the request, so ContentType, the Authorization
                // header and ContentLength must all be set before this line; changing them
                // afterwards throws InvalidOperationException.
                Stream dataStream = request.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();

                WebResponse response = request.GetResponse();
                dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                string responseFromServer = reader.ReadToEnd();
                reader.Close();
                dataStream.Close();
                response.Close();
                LOG.Info("StatusCode: " + ((System.Net.HttpWebResponse)(response)).StatusCode.ToString() + Environment.NewLine + "StatusDescription: " + ((System.Net.HttpWebResponse)(response)).StatusDescription);
                // Success needs "OK" in either the status enum name or the reason phrase: 200
                // gives OK and true, whereas 201 gives Created and 204 gives NoContent / No
                // Content, so both return false even though GetResponse did not throw.
                if (((System.Net.HttpWebResponse)(response)).StatusCode.ToString().Contains("OK") || ((System.Net.HttpWebResponse)(response)).StatusDescription.Contains("OK"))
                {
                    success = true;
                }
            }
            catch (Exception ex)
            {
                LOG.Error(string.Format("POST fail\r\nException: {0}\r\nStack: {1}", ex.Message, ex.StackTrace));
            }
            return success;
        }

        /// <summary>
        /// Sends the PUT request with the composed JSON file
        /// </summary>
        /// <param name="url">Address of the request</param>
        /// <param name="setting">Name of the setting</param>
        /// <param name="value">Value of the setting</param>
        /// <param name="Authorization">Bearer token</param>
        /// <returns></returns>
        public bool PUT(string url, string setting, string value, string Authorization)
        {
            try
            {
                ServicePointManager.ServerCertificateValidationCallback = new System.Net.Security.RemoteCertificateValidationCallback(AcceptValidCertificates);
                
                WebRequest request = WebRequest.Create(url);
                request.Method = "PUT";
                request.Timeout = 10000;
                // The body is a single-key object built by concatenation; e.g. setting interval
                // with value 60 gives { "interval" : "60" }, so the value always travels as a JSON
                // string.
                string post_data = "{ \"" + setting + "\" : \"" + value + "\" }";
                LOG.Info(post_data);
                byte[] byteArray = Encoding.UTF8.GetBytes(post_data);
                request.ContentType = "application/json";
                request.Headers.Add("Authorization", "Bearer " + Authorization);
                request.ContentLength = byteArray.Length;
                Stream dataStream = request.GetRequestStream();
                dataStream.Write(byteArray, 0, byteArray.Length);
                dataStream.Close();

                WebResponse response = request.GetResponse();
                dataStream = response.GetResponseStream();
                StreamReader reader = new StreamReader(dataStream);
                string responseFromServer = reader.ReadToEnd();
                reader.Close();
                dataStream.Close();
                response.Close();
                LOG.Info("StatusCode: "+((System.Net.HttpWebResponse)(response)).StatusCode.ToString());
                LOG.Info(((System.Net.HttpWebResponse)(response)).StatusDescription);

                // Only 202 Accepted counts as success; a 200 OK or 204 reply falls through to
                // return false.
                if (((System.Net.HttpWebResponse)(response)).StatusCode == HttpStatusCode.Accepted) return true;                
            }
            catch (Exception ex)
            {
                LOG.Error(string.Format("PUT fail\r\nException: {0}\r\nStack: {1}", ex.Message, ex.StackTrace));
            }

            return false;
        }

        public Dictionary<string, string> GET(string url, string[] attibutes, string Authorization)
        {
            // Starts with one empty-key entry so the caller gets a non-null dictionary even when
            // the request fails. On success the parsed reply replaces it entirely; on an HTTP
            // error an ERROR entry is added beside the empty-key one.
            Dictionary<string, string> values = new Dictionary<string, string>() { { "", "" } };
            try
            {
                // Each non-empty attribute becomes another path segment; e.g. base with
                // {"devices", "", "123"} becomes base/devices/123.
                foreach(string attibute in attibutes)
                {
                    if(!string.IsNullOrEmpty(attibute))url = url + "/" + attibute;
                }

                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url);
                LOG.Info("GET: " + url);
                req.Timeout = 10000;
                req.Headers.Add("Authorization", "Bearer " + Authorization);
                WebResponse response = req.GetResponse();
                using (Stream resStream = response.GetResponseStream())
                {
                    StreamReader tokenReader = new StreamReader(resStream, Encoding.UTF8);
                    string responseFromServer = tokenReader.ReadToEnd();
                    // The reply must be a flat JSON object; only WebException is caught below, so
                    // a parse error here reaches the caller.
                    values = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseFromServer);

                    LOG.Info(responseFromServer);
                }
            }
            catch (WebException ex)
            {
                LOG.Error(string.Format("GET fail\r\nException: {0}\r\nStack: {1}", ex.Message, ex.StackTrace));
                // When the server answered with an error status, its body is kept under ERROR,
                // prefixed with "Error:", so callers can check ContainsKey("ERROR"). A timeout or
                // connection failure has no response and returns only the empty-key entry.
                WebResponse errorResponse = ex.Response;
                if (errorResponse != null)
                {
                    using (Stream s = errorResponse.GetResponseStream())
                    {
                        StreamReader sr = new StreamReader(s, System.Text.Encoding.GetEncoding("utf-8"));
                        values.Add("ERROR", "Error:" + sr.ReadToEnd());
                    }
                }
            }
            return values;
        }

        public string getLastConnection(string url, string SerialNumber, string Authorization)
        {
            string returnValue = "";
            try
            {
                LOG.Info("GET: " + url);
                // The request path is url/SerialNumber/check, e.g. base/1234/check, while the log
                // line above records only the base url.
                HttpWebRequest req = (HttpWebRequest)WebRequest.Create(url + "/" + SerialNumber + "/check");
                req.Headers.Add("Authorization", "Bearer " + Authorization);
                req.Timeout = 10000;
                WebResponse response = req.GetResponse();
                using (Stream resStream = response.GetResponseStream())
                {
                    StreamReader tokenReader = new StreamReader(resStream, Encoding.UTF8);
                    string responseFromServer = tokenReader.ReadToEnd();
                    Dictionary<string, string> values = JsonConvert.DeserializeObject<Dictionary<string, string>>(responseFromServer);
                    LOG.Info(responseFromServer);
                    // A reply without lastconnection throws KeyNotFoundException, which is not a
                    // WebException and so propagates to the caller.
                    returnValue = values["lastconnection"];
                }
            }
            catch (WebException ex)
            {
                LOG.Error(string.Format("GET fail\r\nException: {0}\r\nStack: {1}", ex.Message, ex.StackTrace));
                WebResponse errorResponse = ex.Response;
                if (errorResponse != null)
                {
                    using (Stream s = errorResponse.GetResponseStream())
                    {
                        StreamReader sr = new StreamReader(s, System.Text.Encoding.GetEncoding("utf-8"));
                    }
                }
            }
            // A reported "0" is returned as "-1", while a caught failure leaves an empty string,
            // so callers can tell these cases from a real value.
            if (returnValue == "0") returnValue = "-1";
            return returnValue;
        }

        public bool AcceptValidCertificates(object sender, System.Security.Cryptography.X509Certificates.X509Certificate certification, System.Security.Cryptography.X509Certificates.X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // Returns true only when SslPolicyErrors is None, meaning chain building and host-name
            // matching both passed; an untrusted chain or a name mismatch makes the request fail
            // with a WebException.
            return sslPolicyErrors == System.Net.Security.SslPolicyErrors.None;
        }
    }
}
