/*
 * Adds one user to a team by inserting a row into TblTeamUsers, using the user and team ids from
 * the JSON body and a row id generated on the server. The generated id is written onto the
 * deserialized object but not returned, so the response is a bare 200.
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
using FunctionApp.Model;

namespace FunctionApp
{
    public static class PostUserToTeam
    {
        private static string CONNECTIONSTRING = System.Environment.GetEnvironmentVariable("ConnectionString");
        [FunctionName("PostUserToTeam")]
        public static async System.Threading.Tasks.Task<HttpResponseMessage> RunAsync([HttpTrigger(AuthorizationLevel.Function, "post", Route = "team/user/")]HttpRequestMessage req, TraceWriter log)
        {
            string data = await req.Content.ReadAsStringAsync();
            var newTeamUser = JsonConvert.DeserializeObject<TeamUsers>(data);
            using (SqlConnection conn = new SqlConnection(CONNECTIONSTRING))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = conn;
                    // Any ID in the body is replaced by this new GUID, so repeated requests for
                    // the same user and team create separate rows unless the table forbids it.
                    var tuId = Guid.NewGuid().ToString();
                    // The INSERT has no column list, so the values must follow the table's column
                    // order: row id, user id, team id.
                    string newTeamUsers = "INSERT INTO TblTeamUsers VALUES (@ID,@UserID, @TeamID)";
                    cmd.CommandText = newTeamUsers;
                    newTeamUser.ID = new Guid(tuId);
                    cmd.Parameters.AddWithValue("@ID", tuId);
                    cmd.Parameters.AddWithValue("@UserID", newTeamUser.UserID);
                    cmd.Parameters.AddWithValue("@TeamID", newTeamUser.TeamID);
                    cmd.ExecuteNonQuery();
                }

                // Reached only after ExecuteNonQuery returns, so a 200 means the row was written.
                return req.CreateResponse(HttpStatusCode.OK);
            }
        }
    }
}
