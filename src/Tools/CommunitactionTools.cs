/*
 * Wraps each server request the app makes in a static async method that posts a form-urlencoded
 * body over HTTPS and hands back the response body as a raw string. The endpoint properties build
 * their addresses through Url, which lets the TALTATRA_SERVER environment variable swap the scheme
 * and host. The nested classes share no state. Every method builds its own HttpClient, sends one
 * POST, disposes the client and returns. In all but one method, failure is reported in-band: a
 * non-200 status, a null body or a caught exception becomes an empty string, so callers test the
 * result instead of catching exceptions.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Mail;
using System.Net;
using Android.Support.Design.Widget;
using System.Threading.Tasks;
using TaltaTra;
using Android.Graphics;
using DataClasses;
using Newtonsoft.Json;


namespace Tools
{
    /// <summary>
    /// Outer container with default (internal) access; it holds only the nested ServerConnection
    /// type and no members of its own.
    /// </summary>
    class CommunitactionTools
    {
        /// <summary>
        /// Groups the endpoint addresses with the nested request classes. The nested classes can
        /// read the private static URL properties because C# gives nested types access to their
        /// enclosing type's private members.
        /// </summary>
        public class ServerConnection
        {
            /// <summary>
            /// Each endpoint is an expression-bodied property, so Url runs again on every access. A
            /// change to TALTATRA_SERVER therefore applies from the next request onward, and a bad
            /// value surfaces as an exception only when a request reads the property.
            /// </summary>
            private static Uri loginURL => Url("https://www.meetapp.example/COMAPP/login.php");
            private static Uri profileDownURL => Url("https://www.meetapp.example/COMAPP/profiledown.php");
            private static Uri profileUpURL => Url("https://www.meetapp.example/COMAPP/profileup.php");
            private static Uri personalAgendaDownURL => Url("https://www.meetapp.example/COMAPP/persagendadown.php");
            private static Uri personalAgendaUpURL => Url("https://www.meetapp.example/COMAPP/persagendaup.php");
            private static Uri eventAgendaDownURL => Url("https://www.meetapp.example/COMAPP/eventagendadown.php");
            private static Uri eventMapURL => Url("https://www.meetapp.example/COMAPP/eventmapdown.php");
            /// <summary>
            /// Used only by EventFunctions.DownloadEventInfo, the one method here that does not
            /// catch exceptions. A malformed override address would throw to that method's caller.
            /// </summary>
            private static Uri Download_EventInfoURL => Url("https://www.meetapp.example/COMAPP/eventinfodown.php");
            private static Uri eventUsersRetrieveURL => Url("https://www.meetapp.example/COMAPP/AllEventUsers_Down.php");
            private static Uri contactAgendaRetrieveURL => Url("https://www.meetapp.example/COMAPP/Download_ContactAgenda.php");
            /// <summary>
            /// Despite its file name, this endpoint is used only by
            /// UserFunctions.UploadFirebaseToken to store the device's messaging token.
            /// </summary>
            private static Uri uploadFCMTokenURL => Url("https://www.meetapp.example/COMAPP/register.php");
            private static Uri MeetingRequestURL => Url("https://www.meetapp.example/COMAPP/Send_MeetingRequest.php");
            private static Uri retrieveNotificationsTokenURL => Url("https://www.meetapp.example/COMAPP/Retrieve_ContactNotifications.php");
            /// <summary>
            /// Shared by UserFunctions.UploadNotificationsData and
            /// UserFunctions.DownloadNotificationsData. Both methods post to this same address.
            /// </summary>
            private static Uri UploadNotificationsDataURL => Url("https://www.meetapp.example/COMAPP/Upload_NotificationsData.php");
            /// <summary>
            /// Used by ContactFunctions.UploadNotificationsData, which carries a contactEmail field
            /// naming the receiver. The UserFunctions overload that uses the property above has no
            /// such field.
            /// </summary>
            private static Uri UploadContactNotificationsDataURL => Url("https://www.meetapp.example/COMAPP/Upload_NotificationsDataContact.php");
            private static Uri contactProfileRetrieveURL => Url("https://www.meetapp.example/COMAPP/Download_ContactProfile.php");
            private static Uri uploadContactAgendaURL => Url("https://www.meetapp.example/COMAPP/Upload_ContactAgenda.php");
            private static Uri download_Contacts => Url("https://www.meetapp.example/COMAPP/Download_ContactsData.php");
            private static Uri upload_Contacts => Url("https://www.meetapp.example/COMAPP/Upload_Contacts.php");
            private static Uri changePasswordURL => Url("https://www.meetapp.example/COMAPP/Upload_NewPassword.php");
            /// <summary>
            /// The two register endpoints are the only ones whose requests carry no tokenSession.
            /// The first receives just an email, the second a single JSON field.
            /// </summary>
            private static Uri register_checkEmail => Url("https://www.meetapp.example/COMAPP/register_CheckEmail.php");
            private static Uri register_sendAllInfo => Url("https://www.meetapp.example/COMAPP/register_GetAllInfo.php");
            /// <summary>
            /// Resolves an endpoint address. If TALTATRA_SERVER is null or empty, the built-in
            /// address is parsed as is. Otherwise trailing slashes are trimmed from the variable
            /// and the built-in address's path is appended. For example, a value "S/" trims to "S",
            /// and the login path "/COMAPP/login.php" makes "S/COMAPP/login.php". AbsolutePath
            /// keeps only the path, so the built-in scheme and host are dropped. If the combined
            /// string is not an absolute URI, the Uri constructor throws UriFormatException.
            /// </summary>
            internal static Uri Url(string address) { string server = System.Environment.GetEnvironmentVariable("TALTATRA_SERVER"); return new Uri(string.IsNullOrEmpty(server) ? address : server.TrimEnd('/') + new Uri(address).AbsolutePath); }
            
            /// <summary>
            /// Holds only the login request, which is the one call here that needs a password
            /// rather than a session token.
            /// </summary>
            public class ServerFunctions
            {
                /// <summary>
                /// Posts the credentials to the login endpoint and returns whatever body the server
                /// sends, unparsed. An empty string means the status was not 200, the body was null
                /// or an exception occurred. The caller must interpret any non-empty text.
                /// </summary>
                public static async Task<string> ConnectToServer(string email, string password)
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            // Seventy-five seconds (0 h, 1 min, 15 s). When it elapses, HttpClient
                            // cancels the request and throws, and the catch below turns that into
                            // an empty string.
                            client.Timeout = new TimeSpan(0, 1, 15);
                            // FormUrlEncodedContent percent-encodes each pair into an
                            // application/x-www-form-urlencoded body. The key strings must match
                            // the field names the server script reads, so renaming them changes
                            // the protocol.
                            var formContent = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("email", email),
                                        new KeyValuePair<string, string>("password", password),
                                        
                                    });
                            Console.WriteLine(email);
                            // Reading loginURL here runs Url. A malformed override therefore
                            // throws inside the try and is reported as an empty string, just like
                            // a network failure.
                            using (var response = await client.PostAsync(loginURL.ToString(), formContent))
                            {

                                // Only an exact 200 counts as success. Any other status, even
                                // another 2xx code, returns an empty string without reading the
                                // body, so callers cannot tell a rejected request from an
                                // unreachable server.
                                if (response.StatusCode != System.Net.HttpStatusCode.OK) { return ""; }
                                // The body is read fully into a string before the using block
                                // disposes the content, so the returned string stays valid
                                // afterward.
                                using (var content = response.Content)
                                {
                                    var result = await content.ReadAsStringAsync();
                                    // Mapping null to the empty string keeps a single failure
                                    // value, so callers need only test for an empty string.
                                    if (result == null) { return ""; }
                                    Console.WriteLine("Login Response: " + result);
                                    return result;
                                }
                            }
                        }
                    }catch(Exception e)
                    {
                        // The exception is dropped without logging, unlike most of the other catch
                        // blocks. A timeout, DNS failure or bad override address all look like a
                        // refused login to the caller.
                        return "";
                    }
                }
            


            }

            /// <summary>
            /// Requests that act on another account. The caller identifies itself with email and
            /// tokenSession, and the other account is named by contactEmail.
            /// </summary>
            public class ContactFunctions
            {
                /// <summary>
                /// Fetches the profile stored for contactEmail. The body is returned verbatim on a
                /// 200 status, and an empty string is returned otherwise or on any exception.
                /// </summary>
                public static async Task<string> DownloadContactProfile(string email, string tokenSession, string contactEmail)
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            // The same 75-second limit as the other requests. Expiry lands in the
                            // catch below and yields an empty string.
                            client.Timeout = new TimeSpan(0, 1, 15);
                            var formContent = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("email", email),
                                        new KeyValuePair<string, string>("tokenSession", tokenSession),
                                        new KeyValuePair<string, string>("contactEmail", contactEmail),
                                        
                                    });

                            // The three form fields are identical to those of
                            // DownloadContactAgenda and RetrieveContactNotificationsToken. Only
                            // the endpoint decides what comes back.
                            using (var response = await client.PostAsync(contactProfileRetrieveURL.ToString(), formContent))
                            {

                                if (response.StatusCode != System.Net.HttpStatusCode.OK) { return ""; }
                                using (var content = response.Content)
                                {
                                    var result = await content.ReadAsStringAsync();
                                    if (result == null) { return ""; }
                                    return result;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Only the exception message is written, not the stack trace, before the
                        // failure collapses to an empty string.
                        Console.WriteLine("There is something bad with request: " + e.Message);
                        return ""; //HttpClient error
                    }
                }

                /// <summary>
                /// Fetches the agenda stored for contactEmail. The three-field form matches
                /// DownloadContactProfile, and the raw body is returned or an empty string on
                /// failure.
                /// </summary>
                public static async Task<string> DownloadContactAgenda(string email, string tokenSession, string contactEmail)
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            client.Timeout = new TimeSpan(0, 1, 15);
                            var formContent = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("email", email),
                                        new KeyValuePair<string, string>("tokenSession", tokenSession),
                                        new KeyValuePair<string, string>("contactEmail", contactEmail),
                                        
                                    });

                            // Posts to the contact agenda download endpoint. A non-200 answer or a
                            // thrown error produces the same empty string as in the sibling
                            // methods.
                            using (var response = await client.PostAsync(contactAgendaRetrieveURL.ToString(), formContent))
                            {

                                if (response.StatusCode != System.Net.HttpStatusCode.OK) { return ""; }
                                using (var content = response.Content)
                                {
                                    var result = await content.ReadAsStringAsync();
                                    if (result == null) { return ""; }
                                    return result;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("There is something bad with request: " + e.Message);
                        return ""; //HttpClient error
                    }
                }

                /// <summary>
                /// Asks the server for data tied to contactEmail's notifications, using the same
                /// three-field form as the other contact lookups. The response body is echoed to
                /// the console before it is returned.
                /// </summary>
                public static async Task<string> RetrieveContactNotificationsToken(string email, string tokenSession, string contactEmail)
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            client.Timeout = new TimeSpan(0, 1, 15);
                            var formContent = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("email", email),
                                        new KeyValuePair<string, string>("tokenSession", tokenSession),
                                        new KeyValuePair<string, string>("contactEmail", contactEmail),
                                        
                                    });

                            using (var response = await client.PostAsync(retrieveNotificationsTokenURL.ToString(), formContent))
                            {

                                if (response.StatusCode != System.Net.HttpStatusCode.OK) { return ""; }
                                using (var content = response.Content)
                                {
                                    var result = await content.ReadAsStringAsync();
                                    if (result == null) { return ""; }
                                    // Logged only on the success path. The catch block below
                                    // returns silently, so failures of this request leave no
                                    // console trace.
                                    Console.WriteLine("Response: " + result);
                                    return result;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {

                        return ""; //HttpClient error
                    }
                }

                /// <summary>
                /// Sends notificationsData for the account in contactEmail, along with the caller's
                /// tokenNotifications. This overload differs from
                /// UserFunctions.UploadNotificationsData by the extra contactEmail field and by its
                /// endpoint.
                /// </summary>
                public static async Task<string> UploadNotificationsData(string email, string tokenSession, string tokenNotifications, string notificationsData, string contactEmail)
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            client.Timeout = new TimeSpan(0, 1, 15);
                            // Five fields are sent. tokenNotifications and notificationsData
                            // travel as opaque strings, so any serialization of the notification
                            // list happens in the caller.
                            var formContent = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("email", email),
                                        new KeyValuePair<string, string>("tokenSession", tokenSession),
                                        new KeyValuePair<string, string>("tokenNotifications", tokenNotifications),
                                        new KeyValuePair<string, string>("notificationsData", notificationsData),
                                        new KeyValuePair<string, string>("contactEmail", contactEmail),//who receives notification
                                        
                                    });

                            using (var response = await client.PostAsync(UploadContactNotificationsDataURL.ToString(), formContent))//the difference with the request id that this one sends data to someone else than self
                            {

                                if (response.StatusCode != System.Net.HttpStatusCode.OK) { return ""; }
                                using (var content = response.Content)
                                {
                                    var result = await content.ReadAsStringAsync();
                                    if (result == null) { return ""; }
                                    return result;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // Failures are logged with their message and then reported as an empty
                        // string, the same as a non-200 status.
                        Console.WriteLine("There is something bad with request: " + e.Message);
                        return ""; //HttpClient error
                    }
                }

                /// <summary>
                /// Sends agenda data for another account. contactTokenAgenda goes alongside the
                /// data, and contactEmail names whose agenda it is. The server's answer is returned
                /// unparsed.
                /// </summary>
                public static async Task<string> UploadContactAgendaData(string email, string tokenSession, string contactTokenAgenda, string contactAgendaData, string contactEmail)
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            client.Timeout = new TimeSpan(0, 1, 15);
                            // The keys contactTokenAgenda and contactAgendaData keep the parameter
                            // names. In SendMeetingRequest, the similar token is sent under
                            // contactAgendaToken instead.
                            var formContent = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("email", email),
                                        new KeyValuePair<string, string>("tokenSession", tokenSession),
                                        new KeyValuePair<string, string>("contactTokenAgenda", contactTokenAgenda),
                                        new KeyValuePair<string, string>("contactAgendaData", contactAgendaData),
                                        new KeyValuePair<string, string>("contactEmail", contactEmail),//whose agenda this is
                                        
                                    });

                            using (var response = await client.PostAsync(uploadContactAgendaURL.ToString(), formContent))//the difference with the request id that this one sends data to someone else than self
                            {

                                if (response.StatusCode != System.Net.HttpStatusCode.OK) { return ""; }
                                using (var content = response.Content)
                                {
                                    var result = await content.ReadAsStringAsync();
                                    if (result == null) { return ""; }
                                    return result;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("There is something bad with request: " + e.Message);
                        return ""; //HttpClient error
                    }
                }

            }


            /// <summary>
            /// Requests about the signed-in account itself, plus the registration and password
            /// calls that share its conventions.
            /// </summary>
            public class UserFunctions
            {
                /// <summary>
                /// Stores the device's messaging token for this account. The parameter tokenFCM is
                /// sent under the key firebaseToken, so the key name, not the parameter name, is
                /// what the server sees.
                /// </summary>
                public static async Task<string> UploadFirebaseToken(string email, string tokenSession, string tokenFCM)
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            client.Timeout = new TimeSpan(0, 1, 15);
                            var formContent = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("email", email),
                                        new KeyValuePair<string, string>("tokenSession", tokenSession),
                                        new KeyValuePair<string, string>("firebaseToken", tokenFCM),
                                        
                                    });

                            using (var response = await client.PostAsync(uploadFCMTokenURL.ToString(), formContent))
                            {

                                if (response.StatusCode != System.Net.HttpStatusCode.OK) { return ""; }
                                using (var content = response.Content)
                                {
                                    var result = await content.ReadAsStringAsync();
                                    if (result == null) { return ""; }
                                    return result;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("There is something bad with request: " + e.Message);
                        return ""; //HttpClient error
                    }
                }

                /// <summary>
                /// Fetches the caller's own profile, identified by email, tokenSession and
                /// tokenProfile. The body is logged on success and returned raw, and an empty
                /// string is returned on failure.
                /// </summary>
                public static async Task<string> DownloadUserProfileData(string email, string tokenSession, string tokenProfile)
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {

                            // This form carries tokenProfile as a third field. The other profile
                            // call, UploadUserProfileData, sends no profile token.
                            var formContents = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("email", email),
                                        new KeyValuePair<string, string>("tokenSession", tokenSession),
                                        new KeyValuePair<string, string>("tokenProfile", tokenProfile),
                                    });
                            // Posts to the profile download endpoint. The status check and null
                            // check that follow match the other methods.
                            using (var response = await client.PostAsync(profileDownURL.ToString(), formContents))
                            {

                                if (response.StatusCode != System.Net.HttpStatusCode.OK) { return ""; }
                                using (var content = response.Content)
                                {
                                    var result = await content.ReadAsStringAsync();
                                    if (result == null) { return ""; }
                                    Console.WriteLine("Response: " + result);
                                    return result;
                                }
                            }
                        }
                    }catch(Exception e)
                    {
                        return ""; //HttpClient error
                    }
                }

                /// <summary>
                /// Flattens a UserProfile into one form field per property and posts it. On a 200
                /// status, the body is returned and a snackbar may be shown. A non-200 status
                /// returns an empty string, and any exception returns the literal "HttpClient
                /// error".
                /// </summary>
                public static async Task<string> UploadUserProfileData(UserProfile userProfile)
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            client.Timeout = new TimeSpan(0, 1, 15);
                            // Reading userProfile's members happens inside the try. A null
                            // userProfile therefore throws NullReferenceException here and returns
                            // "HttpClient error" rather than failing the caller. Non-string
                            // members are sent via ToString, so their text form depends on each
                            // type's ToString.
                            var formContents = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("email", userProfile.email),
                                        new KeyValuePair<string, string>("tokenSession", userProfile.tokenSession),
                                        new KeyValuePair<string, string>("connectedAnyTime", userProfile.connectedAnyTime.ToString()),
                                        new KeyValuePair<string, string>("linkedInURL", userProfile.linkedInURL),
                                        new KeyValuePair<string, string>("imageURL", userProfile.imageUrl),
                                        new KeyValuePair<string, string>("name", userProfile.name),
                                        new KeyValuePair<string, string>("lastName", userProfile.lastName),
                                        new KeyValuePair<string, string>("profession", userProfile.profession),
                                        new KeyValuePair<string, string>("professionPlace", userProfile.professionPlace),
                                        new KeyValuePair<string, string>("professionSince", userProfile.professionSince.ToString()),
                                        new KeyValuePair<string, string>("nationality_1", userProfile.nationality_1),
                                        new KeyValuePair<string, string>("nationality_2", userProfile.nationality_2),
                                        new KeyValuePair<string, string>("language_1", userProfile.language_1),
                                        new KeyValuePair<string, string>("language_2", userProfile.language_2),
                                        new KeyValuePair<string, string>("language_3", userProfile.language_3),
                                        new KeyValuePair<string, string>("language_4", userProfile.language_4),

                                        new KeyValuePair<string, string>("acExpName_1", userProfile.acExpName_1),
                                        new KeyValuePair<string, string>("acExpPlace_1", userProfile.acExpPlace_1),
                                        new KeyValuePair<string, string>("acExpTimeFrom_1", userProfile.acExpTimeFrom_1.ToString()),
                                        new KeyValuePair<string, string>("acExpTimeTo_1", userProfile.acExpTimeTo_1.ToString()),

                                        new KeyValuePair<string, string>("acExpName_2", userProfile.acExpName_2),
                                        new KeyValuePair<string, string>("acExpPlace_2", userProfile.acExpPlace_2),
                                        new KeyValuePair<string, string>("acExpTimeFrom_2", userProfile.acExpTimeFrom_2.ToString()),
                                        new KeyValuePair<string, string>("acExpTimeTo_2", userProfile.acExpTimeTo_2.ToString()),

                                        new KeyValuePair<string, string>("acExpName_3", userProfile.acExpName_3),
                                        new KeyValuePair<string, string>("acExpPlace_3", userProfile.acExpPlace_3),
                                        new KeyValuePair<string, string>("acExpTimeFrom_3", userProfile.acExpTimeFrom_3.ToString()),
                                        new KeyValuePair<string, string>("acExpTimeTo_3", userProfile.acExpTimeTo_3.ToString()),


                                        new KeyValuePair<string, string>("wExpName_1", userProfile.wExpName_1),
                                        new KeyValuePair<string, string>("wExpPlace_1", userProfile.wExpPlace_1),
                                        new KeyValuePair<string, string>("wExpTimeFrom_1", userProfile.wExpTimeFrom_1.ToString()),
                                        new KeyValuePair<string, string>("wExpTimeTo_1", userProfile.wExpTimeTo_1.ToString()),

                                        new KeyValuePair<string, string>("wExpName_2", userProfile.wExpName_2),
                                        new KeyValuePair<string, string>("wExpPlace_2", userProfile.wExpPlace_2),
                                        new KeyValuePair<string, string>("wExpTimeFrom_2", userProfile.wExpTimeFrom_2.ToString()),
                                        new KeyValuePair<string, string>("wExpTimeTo_2", userProfile.wExpTimeTo_2.ToString()),

                                        new KeyValuePair<string, string>("wExpName_3", userProfile.wExpName_3),
                                        new KeyValuePair<string, string>("wExpPlace_3", userProfile.wExpPlace_3),
                                        new KeyValuePair<string, string>("wExpTimeFrom_3", userProfile.wExpTimeFrom_3.ToString()),
                                        new KeyValuePair<string, string>("wExpTimeTo_3", userProfile.wExpTimeTo_3.ToString()),

                                        new KeyValuePair<string, string>("merit_1", userProfile.merit_1),
                                        new KeyValuePair<string, string>("merit_2", userProfile.merit_2),
                                        new KeyValuePair<string, string>("merit_3", userProfile.merit_3),
                                        new KeyValuePair<string, string>("merit_4", userProfile.merit_4),

                                        new KeyValuePair<string, string>("skill_1", userProfile.skill_1),
                                        new KeyValuePair<string, string>("skill_2", userProfile.skill_2),
                                        new KeyValuePair<string, string>("skill_3", userProfile.skill_3),
                                        new KeyValuePair<string, string>("skill_4", userProfile.skill_4),

                                    });

                            // Posts the whole profile in one request, so a server that rejects it
                            // rejects every field together.
                            using (var response = await client.PostAsync(profileUpURL.ToString(), formContents))
                            {

                                if (response.StatusCode != System.Net.HttpStatusCode.OK) { return ""; }
                                using (var content = response.Content)
                                {
                                    var result = await content.ReadAsStringAsync();
                                    // A null body returns an empty string before the snackbar
                                    // check, so no message is shown in that case.
                                    if (result == null)
                                    {
                                        return "";
                                    }
                                    else
                                    {
                                        // This is an exact, case-sensitive comparison against one
                                        // failure text. Any other body, including an empty one or
                                        // a different error message, counts as saved and shows the
                                        // snackbar.
                                        if (result != "couldnt upload profile")
                                        {
                                            // Uses the app-wide UserSnackBar exposed on
                                            // TaltaTra.Application. Show runs on whatever context
                                            // the await resumed on.
                                            TaltaTra.Application.UserSnackBar.SetText("Profile saved on cloud").Show();
                                        }
                                    }
                                    return result;
                                }
                            }
                        }
                    }catch(Exception e)
                    {
                        // This is the only method whose exception path returns text rather than an
                        // empty string. Callers must treat both an empty string and "HttpClient
                        // error" as failure.
                        return "HttpClient error";
                    }
                }

                /// <summary>
                /// Fetches the caller's personal agenda. The tokenPersAgenda parameter is sent
                /// under the key persAgendaToken, and the body is logged and returned raw.
                /// </summary>
                public static async Task<string> DownloadUserAgendaData(string email, string tokenSession, string tokenPersAgenda)
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            client.Timeout = new TimeSpan(0, 1, 15);
                            var formContent = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("email", email),
                                        new KeyValuePair<string, string>("tokenSession", tokenSession),
                                        new KeyValuePair<string,string>("persAgendaToken",tokenPersAgenda)
                                        
                                    });

                            // Posts to the personal agenda download endpoint. An empty string
                            // still means a non-200 status, a null body or an exception.
                            using (var response = await client.PostAsync(personalAgendaDownURL.ToString(), formContent))
                            {

                                if (response.StatusCode != System.Net.HttpStatusCode.OK) { return ""; }
                                using (var content = response.Content)
                                {
                                    var result = await content.ReadAsStringAsync();
                                    if (result == null) { return ""; }
                                    Console.WriteLine("Response: " + result);
                                    return result;
                                }
                            }
                        }
                    }catch(Exception e)
                    {
                        return "";
                    }
                }

                /// <summary>
                /// Uploads the caller's personal agenda as one opaque string under persAgendaData.
                /// An empty string is returned on any failure.
                /// </summary>
                public static async Task<string> UploadUserAgendaData(string email, string tokenSession, string personalAgendaData)
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            // Thirty seconds, half the 75 used elsewhere. A large agenda or slow
                            // link can therefore time out here while other requests still succeed.
                            client.Timeout = new TimeSpan(0, 0, 30);
                            var formContent = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("email", email),
                                        new KeyValuePair<string, string>("tokenSession", tokenSession),
                                        new KeyValuePair<string,string>("persAgendaData",personalAgendaData)
                                        
                                    });

                            using (var response = await client.PostAsync(personalAgendaUpURL.ToString(), formContent))
                            {

                                if (response.StatusCode != System.Net.HttpStatusCode.OK) { return ""; }
                                using (var content = response.Content)
                                {
                                    var result = await content.ReadAsStringAsync();
                                    if (result == null) { return ""; }
                                    return result;
                                }
                            }
                        }
                    }catch(Exception e)
                    {
                        return "";
                    }
                }

                /// <summary>
                /// Posts notificationsData for the caller's own account to
                /// UploadNotificationsDataURL. Its form has no contactEmail, which is the
                /// difference from the ContactFunctions overload of the same name.
                /// </summary>
                public static async Task<string> UploadNotificationsData(string email, string tokenSession, string tokenNotifications, string notificationsData)
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            client.Timeout = new TimeSpan(0, 1, 15);
                            // Three fields are sent: email, tokenSession and notificationsData.
                            var formContent = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("email", email),
                                        new KeyValuePair<string, string>("tokenSession", tokenSession),
                                        new KeyValuePair<string,string>("notificationsData",notificationsData),
                                        
                                    });

                            using (var response = await client.PostAsync(UploadNotificationsDataURL.ToString(), formContent))
                            {

                                if (response.StatusCode != System.Net.HttpStatusCode.OK) { return ""; }
                                using (var content = response.Content)
                                {
                                    var result = await content.ReadAsStringAsync();
                                    if (result == null) { return ""; }
                                    return result;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // The exception is swallowed without logging and reported as an empty
                        // string.
                        return "";
                    }
                }

                /// <summary>
                /// Sends email, tokenSession and tokenNotifications and returns the raw body. As
                /// everywhere else, an empty string stands for every kind of failure.
                /// </summary>
                public static async Task<string> DownloadNotificationsData(string email, string tokenSession, string tokenNotifications)
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            client.Timeout = new TimeSpan(0, 1, 15);
                            var formContent = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("email", email),
                                        new KeyValuePair<string, string>("tokenSession", tokenSession),
                                        new KeyValuePair<string, string>("tokenNotifications",tokenNotifications)
                                    });

                            // Posts to the same address as UserFunctions.UploadNotificationsData.
                            // The two requests differ only in their form fields.
                            using (var response = await client.PostAsync(UploadNotificationsDataURL.ToString(), formContent))
                            {

                                if (response.StatusCode != System.Net.HttpStatusCode.OK) { return ""; }
                                using (var content = response.Content)
                                {
                                    var result = await content.ReadAsStringAsync();
                                    if (result == null) { return ""; }
                                    return result;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("There is something bad with request: " + e.Message);
                        return "";
                    }
                }

                /// <summary>
                /// Downloads the contacts data of the account named by tarjetEmail. The form key is
                /// "tarjetEmail", so the server expects that exact spelling.
                /// </summary>
                public static async Task<string> DownloadContactsData(string email, string tokenSession, string tarjetEmail)
                {
                    // Everything from client creation to reading the body sits inside this try, so
                    // an invalid override address also ends up as an empty string.
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            client.Timeout = new TimeSpan(0, 1, 15);
                            var formContent = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("email", email),
                                        new KeyValuePair<string, string>("tokenSession", tokenSession),
                                        new KeyValuePair<string, string>("tarjetEmail", tarjetEmail)
                                    });

                            using (var response = await client.PostAsync(download_Contacts.ToString(), formContent))
                            {

                                if (response.StatusCode != System.Net.HttpStatusCode.OK) { return ""; }
                                using (var content = response.Content)
                                {
                                    var result = await content.ReadAsStringAsync();
                                    if (result == null) { return ""; }
                                    return result;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // This catch does not log, unlike UploadContactsData below. A failed
                        // contacts download leaves no console output.
                        return "";
                    }
                }

                /// <summary>
                /// Writes contacts data for tarjetEmail, guarded by that account's contacts token.
                /// The keys "tokenContacts" and "contactsData" are what the server reads.
                /// </summary>
                public static async Task<string> UploadContactsData(string email, string tokenSession, string tarjetEmail, string tarjetTokenContacts, string tarjetContactsData)
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            client.Timeout = new TimeSpan(0, 1, 15);
                            // Five fields are sent. The target's token and data go under
                            // tokenContacts and contactsData, so the tarjet prefix on the
                            // parameters does not appear on the wire.
                            var formContent = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("email", email),
                                        new KeyValuePair<string, string>("tokenSession", tokenSession),
                                        new KeyValuePair<string, string>("tarjetEmail", tarjetEmail),
                                        new KeyValuePair<string, string>("tokenContacts", tarjetTokenContacts),
                                        new KeyValuePair<string, string>("contactsData", tarjetContactsData),
                                    });

                            using (var response = await client.PostAsync(upload_Contacts.ToString(), formContent))
                            {

                                if (response.StatusCode != System.Net.HttpStatusCode.OK) { return ""; }
                                using (var content = response.Content)
                                {
                                    var result = await content.ReadAsStringAsync();
                                    if (result == null) { return ""; }
                                    return result;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // The error message is logged, and the empty string returned is the same
                        // value a non-200 status produces.
                        Console.WriteLine("There is something bad with request: " + e.Message);
                        return ""; //HttpClient error
                    }
                }

                /// <summary>
                /// Sends the session token with both the old and new password. The server's reply
                /// is returned unparsed, so deciding whether the change took effect is left to the
                /// caller.
                /// </summary>
                public static async Task<string> ChangePassword(string email, string tokenSession, string oldPassword, string newPassword)
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            client.Timeout = new TimeSpan(0, 1, 15);
                            // The fields are email, tokenSession, oldPassword and newPassword, in
                            // that order. Encoding escapes reserved characters in the passwords.
                            var formContent = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("email", email),
                                        new KeyValuePair<string, string>("tokenSession", tokenSession),
                                        new KeyValuePair<string, string>("oldPassword", oldPassword),
                                        new KeyValuePair<string, string>("newPassword", newPassword),
                                    });

                            using (var response = await client.PostAsync(changePasswordURL.ToString(), formContent))
                            {

                                if (response.StatusCode != System.Net.HttpStatusCode.OK) { return ""; }
                                using (var content = response.Content)
                                {
                                    var result = await content.ReadAsStringAsync();
                                    if (result == null) { return ""; }
                                    return result;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("There is something bad with request: " + e.Message);
                        return ""; //HttpClient error
                    }
                }



                /// <summary>
                /// Sends only an email, with no session token, to the register check endpoint. The
                /// raw reply is returned, or an empty string on a non-200 status, a null body or an
                /// exception.
                /// </summary>
                public static async Task<string> Register_CheckUser(string email)
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            client.Timeout = new TimeSpan(0, 1, 15);
                            // A one-element form. The trailing comma inside the array initializer
                            // is legal C# and adds no extra pair.
                            var formContent = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("email", email),
                                    });

                            using (var response = await client.PostAsync(register_checkEmail.ToString(), formContent))
                            {

                                if (response.StatusCode != System.Net.HttpStatusCode.OK) { return ""; }
                                using (var content = response.Content)
                                {
                                    var result = await content.ReadAsStringAsync();
                                    if (result == null) { return ""; }
                                    return result;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("There is something bad with request: " + e.Message);
                        return ""; //HttpClient error
                    }
                }
                


                /// <summary>
                /// Serializes the whole RegisterData object to JSON with Newtonsoft's default
                /// settings and sends it as one form field. Server-side field names therefore
                /// follow the RegisterData member names, unless attributes on that class change
                /// them.
                /// </summary>
                public static async Task<string> Register_SendAllInfo(RegisterData registerData)
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            client.Timeout = new TimeSpan(0, 1, 15);
                            var formContent = new FormUrlEncodedContent(new[]
                            {
                                new KeyValuePair<string, string>("registrationInfo", JsonConvert.SerializeObject(registerData)),
                            });

                            Console.WriteLine();
                            using (var response = await client.PostAsync(register_sendAllInfo.ToString(), formContent))
                            {

                                if (response.StatusCode != System.Net.HttpStatusCode.OK) { return ""; }
                                using (var content = response.Content)
                                {
                                    var result = await content.ReadAsStringAsync();
                                    if (result == null) { return ""; }
                                    // The reply is logged before it is returned. Failure paths
                                    // return an empty string, with the exception message logged in
                                    // the catch.
                                    Console.WriteLine("Response: " + result);
                                    return result;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        Console.WriteLine("There is something bad with request: " + e.Message);
                        return ""; //HttpClient error
                    }
                }

            }

            /// <summary>
            /// Requests for event-wide data: agenda, map, attendee list and event info.
            /// </summary>
            public class EventFunctions
            {
                /// <summary>
                /// Fetches an event agenda. The numeric eventID is sent as text via int.ToString
                /// alongside eventAgendaToken, and the body is logged and returned raw.
                /// </summary>
                public static async Task<string> DownloadEventAgenda(string email, string tokenSession, int eventID, string EventAgendaToken)
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            client.Timeout = new TimeSpan(0, 1, 15);
                            // The fields are email, tokenSession, eventID and eventAgendaToken.
                            // The parameter EventAgendaToken becomes the lower-camel key
                            // eventAgendaToken.
                            var formContent = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("email", email),
                                        new KeyValuePair<string, string>("tokenSession", tokenSession),
                                        new KeyValuePair<string,string>("eventID",eventID.ToString()),
                                        new KeyValuePair<string,string>("eventAgendaToken",EventAgendaToken),
                                        
                                    });

                            using (var response = await client.PostAsync(eventAgendaDownURL.ToString(), formContent))
                            {

                                if (response.StatusCode != System.Net.HttpStatusCode.OK) { return ""; }
                                using (var content = response.Content)
                                {
                                    var result = await content.ReadAsStringAsync();
                                    if (result == null) { return ""; }
                                    Console.WriteLine("Response: " + result);
                                    return result;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // The exception is not logged. A timeout or network failure looks the same
                        // as a non-200 status.
                        return "";
                    }
                }

                /// <summary>
                /// Fetches the event map using eventMapToken. The reply is logged and returned as
                /// text, so any image or JSON decoding is up to the caller.
                /// </summary>
                public static async Task<string> DownloadEventMap(string email, string tokenSession, string eventMapToken)
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            client.Timeout = new TimeSpan(0, 1, 15);
                            var formContent = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("email", email),
                                        new KeyValuePair<string, string>("tokenSession", tokenSession),
                                        new KeyValuePair<string,string>("eventMapToken",eventMapToken),
                                    });

                            using (var response = await client.PostAsync(eventMapURL.ToString(), formContent))
                            {

                                if (response.StatusCode != System.Net.HttpStatusCode.OK) { return ""; }
                                using (var content = response.Content)
                                {
                                    var result = await content.ReadAsStringAsync();
                                    if (result == null) { return ""; }
                                    Console.WriteLine("Response: " + result);
                                    return result;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        return "";
                    }
                }

                /// <summary>
                /// Returns the JSON list of the event's attendees (UserProfile), or "" on failure.
                /// </summary>
                public static async Task<string> DownloadEventUsers(string email, string tokenSession)
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            client.Timeout = new TimeSpan(0, 1, 15);
                            var formContent = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("email", email),
                                        new KeyValuePair<string, string>("tokenSession", tokenSession),
                                    });

                            // Only email and tokenSession are sent. No event identifier is part of
                            // this request.
                            using (var response = await client.PostAsync(eventUsersRetrieveURL.ToString(), formContent))
                            {

                                if (response.StatusCode != System.Net.HttpStatusCode.OK) { return ""; }
                                using (var content = response.Content)
                                {
                                    var result = await content.ReadAsStringAsync();
                                    if (result == null) { return ""; }
                                    return result;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // As with most download methods, any exception becomes an empty string
                        // without logging.
                        return "";
                    }
                }

                /// <summary>
                /// This method has no try/catch. A timeout, network error or malformed override
                /// address propagates as an exception from the awaited task, so callers need their
                /// own handling. A non-200 status or null body still returns an empty string.
                /// </summary>
                public static async Task<string> DownloadEventInfo(string email, string tokenSession, string eventInfoToken)
                {
                    using (var client = new HttpClient())
                    {
                        client.Timeout = new TimeSpan(0, 1, 15);
                        var formContent = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("email", email),
                                        new KeyValuePair<string, string>("tokenSession", tokenSession),
                                        new KeyValuePair<string,string>("eventInfoToken",eventInfoToken),
                                    });

                        // Reading Download_EventInfoURL runs Url, and a UriFormatException from a
                        // bad TALTATRA_SERVER value would escape this method rather than becoming
                        // an empty string.
                        using (var response = await client.PostAsync(Download_EventInfoURL.ToString(), formContent))
                        {

                            if (response.StatusCode != System.Net.HttpStatusCode.OK) { return ""; }
                            using (var content = response.Content)
                            {
                                var result = await content.ReadAsStringAsync();
                                if (result == null) { return ""; }
                                Console.WriteLine("Response: " + result);
                                return result;
                            }
                        }
                    }
                   

                }
            }

            /// <summary>
            /// Holds the single request that creates a meeting request between two accounts.
            /// </summary>
            public class MeetingFunctions
            {
                /// <summary>
                /// Posts one request that carries both the contact's notification data and the
                /// caller's own. The body is logged and returned raw, and an empty string is
                /// returned on a non-200 status, a null body or an exception.
                /// </summary>
                public static async Task<string> SendMeetingRequest(string email, string tokenSession, string contactEmail, string contactAgendaToken, string contactTokenNotifications, string newNotificationsData, string selfNotificationsToken, string selfNotificationsData, string title, string subtitle)
                {
                    try
                    {
                        using (var client = new HttpClient())
                        {
                            client.Timeout = new TimeSpan(0, 1, 15);
                            // The form order differs from the parameter order, and two keys are
                            // renamed. contactTokenNotifications is sent as
                            // contactNotificationsToken, and contactAgendaToken keeps its name.
                            // With ten positional string parameters, callers must pass arguments
                            // in the declared order, because the compiler cannot catch a swap.
                            var formContent = new FormUrlEncodedContent(new[]{
                                        new KeyValuePair<string, string>("email", email),
                                        new KeyValuePair<string, string>("tokenSession", tokenSession),
                                        new KeyValuePair<string, string>("contactEmail", contactEmail),
                                        new KeyValuePair<string, string>("contactAgendaToken", contactAgendaToken),
                                        new KeyValuePair<string, string>("contactNotificationsToken",contactTokenNotifications),
                                        new KeyValuePair<string, string>("newNotificationsData",newNotificationsData),
                                        new KeyValuePair<string, string>("title",title),
                                        new KeyValuePair<string, string>("subtitle",subtitle),
                                        new KeyValuePair<string,string>("selfNotificationsToken",selfNotificationsToken),
                                        new KeyValuePair<string,string>("selfNotificationsData",selfNotificationsData)
                                    });


                            // Sends all ten fields in a single POST, so the contact's data and the
                            // caller's own data succeed or fail together as seen from this method.
                            using (var response = await client.PostAsync(MeetingRequestURL.ToString(), formContent))
                            {

                                if (response.StatusCode != System.Net.HttpStatusCode.OK) { return ""; }
                                using (var content = response.Content)
                                {
                                    var result = await content.ReadAsStringAsync();
                                    if (result == null) { return ""; }
                                    Console.WriteLine("Response: " + result);
                                    return result;
                                }
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // The exception message is logged, and the empty string returned cannot be
                        // told apart from a non-200 reply.
                        Console.WriteLine("There is something bad with request: " + e.Message);
                        return ""; //HttpClient error
                    }
                }
            }
        }
    }
}
