/*
 * Accepts a POST of a team as JSON, inserts it into TblTeam and returns the team's id. Unlike the
 * location endpoint, it takes the id from the request body, so the caller chooses it. A repeated
 * id goes to the database unchanged, and any database error leaves the function without a response
 * being built.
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

namespace FunctionApp
{
    public static class PostTeam
    {
        private static string CONNECTIONSTRING = System.Environment.GetEnvironmentVariable("ConnectionString");
        [FunctionName("PostTeam")]
        public static async System.Threading.Tasks.Task<HttpResponseMessage> RunAsync([HttpTrigger(AuthorizationLevel.Function, "post", Route = "Team/")]HttpRequestMessage req, TraceWriter log)
        {
            string data = await req.Content.ReadAsStringAsync();
            var team = JsonConvert.DeserializeObject<AirsoftFunctionApp.Model.Teams>(data);
            using (SqlConnection conn = new SqlConnection(CONNECTIONSTRING))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = conn;

                    // The INSERT has no column list, so the values must follow the table's column
                    // order: id, name, colour.
                    string newTeam = "INSERT INTO TblTeam VALUES (@TeamID,@TeamName, @TeamColor)";
                    cmd.CommandText = newTeam;
                    cmd.Parameters.AddWithValue("@TeamID", team.TeamID);
                    cmd.Parameters.AddWithValue("@TeamName", team.TeamName);
                    cmd.Parameters.AddWithValue("@TeamColor", team.TeamColor);
                    cmd.ExecuteNonQuery();
                }

                // Echoes back the id taken from the request, so the response holds nothing the
                // client did not send.
                return req.CreateResponse(HttpStatusCode.OK, team.TeamID);
            }
        }
    }
}
