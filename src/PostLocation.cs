/*
 * Accepts a POST of a location as JSON, stores it as a new row in TblLocation and returns the row
 * id it generated. The body becomes a Model.Location, a fresh GUID is made for the row, and the
 * timestamp comes from the server clock rather than from the request. The connection string is
 * read once from the ConnectionString environment variable and shared by every call.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Data.SqlClient;
using Microsoft.Azure.WebJobs;
using Microsoft.Azure.WebJobs.Extensions.Http;
using Microsoft.Azure.WebJobs.Host;
using Newtonsoft.Json;
using AirsoftFunctionApp.Model;
using FunctionApp.Model;

namespace FunctionApp
{
    public static class PostLocation
    {
        /// <summary>
        /// Initialised once when the class is first used, so a changed environment variable takes
        /// effect only after the host restarts.
        /// </summary>
        private static string CONNECTIONSTRING = System.Environment.GetEnvironmentVariable("ConnectionString");
        [FunctionName("PostLocation")]
        public static async System.Threading.Tasks.Task<HttpResponseMessage> RunAsync([HttpTrigger(AuthorizationLevel.Function, "post", Route = "Location")]HttpRequestMessage req, TraceWriter log)
        {
            string data = await req.Content.ReadAsStringAsync();
            var location = JsonConvert.DeserializeObject<Model.Location>(data);
            using (SqlConnection conn = new SqlConnection(CONNECTIONSTRING))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = conn;
                    // The id is generated here rather than taken from the body, so any LocationID
                    // the client sent is overwritten, and the caller learns the id only from the
                    // response.
                    var LocationId = Guid.NewGuid().ToString();
                    // The INSERT has no column list, so the values must follow the table's column
                    // order: id, user, longitude, latitude, timestamp.
                    string newLocation = "INSERT INTO TblLocation VALUES (@LocationID,@UserID, @Longitude,@Latitude,@TimeStamp)";
                    cmd.CommandText = newLocation;
                    location.LocationID = new Guid(LocationId);
                    cmd.Parameters.AddWithValue("@LocationID", LocationId);
                    cmd.Parameters.AddWithValue("@UserID", location.UserID);
                    cmd.Parameters.AddWithValue("@Longitude", location.Longitude);
                    cmd.Parameters.AddWithValue("@Latitude", location.Latitude);
                    // DateTime.Now is the host's local time, so the stored value depends on the
                    // server's time zone.
                    cmd.Parameters.AddWithValue("@TimeStamp", DateTime.Now);
                    cmd.ExecuteNonQuery();
                }

                // Returns the GUID assigned above, which matches the row just written.
                return req.CreateResponse(HttpStatusCode.OK, location.LocationID);
            }
        }
    }
}
