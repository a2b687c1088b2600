/*
 * Inserts a team-membership row into TblTeamUser from a JSON body that carries the row id, user id
 * and team id, all chosen by the caller. The route has team and user segments, while the inserted
 * values are read from the body. A database error escapes the function, and success returns a bare
 * 200.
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
    public static class PostUsersToTeam
    {
        private static string CONNECTIONSTRING = System.Environment.GetEnvironmentVariable("ConnectionString");
        [FunctionName("PostUsersToTeam")]
        public static async System.Threading.Tasks.Task<HttpResponseMessage> RunAsync([HttpTrigger(AuthorizationLevel.Function, "post", Route = "team/users/{TeamID}/{UserID}")]HttpRequestMessage req, Guid TeamID, Guid UserID, TraceWriter log)
        {
            string data = await req.Content.ReadAsStringAsync();
            var newTeamUser = JsonConvert.DeserializeObject<TeamUsers>(data);
            using (SqlConnection conn = new SqlConnection(CONNECTIONSTRING))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = conn;

                    // The INSERT has no column list, so the values must follow the table's column
                    // order: id, user, team.
                    string newTeamUsers = "INSERT INTO TblTeamUser VALUES (@ID,@UserID, @TeamID)";
                    cmd.CommandText = newTeamUsers;
                    // The row id is taken from the body as is and none is generated here, so the
                    // caller must supply a unique one.
                    cmd.Parameters.AddWithValue("@ID", newTeamUser.ID);
                    cmd.Parameters.AddWithValue("@UserID", newTeamUser.UserID);
                    cmd.Parameters.AddWithValue("@TeamID", newTeamUser.TeamID);
                    cmd.ExecuteNonQuery();
                }

                // No body is returned, because the caller already holds every value that was
                // inserted.
                return req.CreateResponse(HttpStatusCode.OK);
            }
        }
    }
}
