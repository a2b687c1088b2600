/*
 * HTTP PUT function on the route location/km/{userid} that sets KmWalked in tblUser. The new value
 * comes from the JSON body, while the row to update is chosen by the userid route segment. A
 * UserID in the body plays no part in the update and is only echoed back in the 200 response.
 * Exceptions inside the try give a 500 with a fixed message.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Azure.WebJobs;
using Microsoft.Azure.WebJobs.Extensions.Http;
using Microsoft.Azure.WebJobs.Host;
using Newtonsoft.Json;
using System.Data.SqlClient;
using AirsoftFunctionApp.Model;

namespace FunctionApp
{
    public static class UpdateUsername
    {
        private static string CONNECTIONSTRING = System.Environment.GetEnvironmentVariable("ConnectionString");
        [FunctionName("UpdateUsername")]
        public static async Task<HttpResponseMessage> RunAsync([HttpTrigger(AuthorizationLevel.Function, "put",
            Route = "location/km/{userid}")]HttpRequestMessage req, string userid, TraceWriter log)
        {
            string requestBody = await req.Content.ReadAsStringAsync();
            try
            {
                Users user = JsonConvert.DeserializeObject<Users>(requestBody);
                using (SqlConnection myConnection =
                new SqlConnection(CONNECTIONSTRING))
                {
                    myConnection.Open();
                    using (SqlCommand myCommand = new SqlCommand())
                    {
                        myCommand.Connection = myConnection;
                        String myQuery =
                            "UPDATE TblUser SET KmWalked = @KmWalked WHERE UserID=@UserID";

                        myCommand.CommandText = myQuery;
                        myCommand.Parameters.AddWithValue("@KmWalked", user.KmWalked);
                        // A parameter whose Value is null is not sent to SQL Server, so a null
                        // userid is replaced with DBNull.Value so that the command still supplies
                        // @UserID.
                        myCommand.Parameters.AddWithValue("@UserID", (object)userid ?? DBNull.Value);
                        myCommand.ExecuteNonQuery();
                    }
                    // Echoes user.UserID from the body, which can differ from the route userid
                    // used in the WHERE clause.
                    return req.CreateResponse(HttpStatusCode.OK, user.UserID);
                }
            }
            catch (Exception e)
            {
                return req.CreateResponse(HttpStatusCode.InternalServerError, "something went wrong");
            }
        }
    }
}
