/*
 * Links a team to a game by inserting one row into TblTeamGames. The row id, team id and game id
 * all come from the caller's JSON body. The response is a bare 200 sent only after the insert has
 * run, and a database error escapes the function instead of being turned into a response.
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
    public static class PostTeamToGame
    {
        private static string CONNECTIONSTRING = System.Environment.GetEnvironmentVariable("ConnectionString");
        [FunctionName("PostTeamToGame")]
        public static async System.Threading.Tasks.Task<HttpResponseMessage> RunAsync([HttpTrigger(AuthorizationLevel.Function, "post", Route = "Game/Team")]HttpRequestMessage req, TraceWriter log)
        {
            string data = await req.Content.ReadAsStringAsync();
            var teamgame =JsonConvert.DeserializeObject<TeamGames>( data );
            using (SqlConnection conn = new SqlConnection(CONNECTIONSTRING))
            {
                conn.Open();
                using (SqlCommand cmd = new SqlCommand())
                {
                    cmd.Connection = conn;

                    // The INSERT has no column list, so the values must follow the column order:
                    // row id, team id, game id.
                    string newTeamGame = "INSERT INTO TblTeamGames VALUES (@ID,@TeamID,@GameID)";
                    cmd.CommandText = newTeamGame;
                    cmd.Parameters.AddWithValue("@ID", teamgame.ID);
                    cmd.Parameters.AddWithValue("@TeamID", teamgame.TeamID);
                    cmd.Parameters.AddWithValue("@GameID", teamgame.GameID);
                    cmd.ExecuteNonQuery();
                }
            }

            // Built outside the using block, so the connection is already closed when the response
            // is created.
            return req.CreateResponse(HttpStatusCode.OK);
        }
    }
}
