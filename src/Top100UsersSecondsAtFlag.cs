/*
 * HTTP GET function that reads up to 100 users from tblUser, ordered by SecondsAtFlag from highest
 * to lowest, and returns them as a list in the response. Each row is copied into a Users object by
 * converting each column value through its string form. Any exception during the connection, the
 * query or a conversion becomes a 500 response.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Microsoft.Azure.WebJobs;
using Microsoft.Azure.WebJobs.Extensions.Http;
using Microsoft.Azure.WebJobs.Host;
using Newtonsoft.Json;
using System.Data.SqlClient;
using AirsoftFunctionApp.Model;

namespace FunctionApp
{
    public static class Top100UsersSecondsAtFlag
    {
        /// <summary>
        /// Read once, when the class is first used, from the ConnectionString setting, and shared
        /// by every call.
        /// </summary>
        private static string CONNECTIONSTRING = System.Environment.GetEnvironmentVariable("ConnectionString");
        [FunctionName("Top100UsersSecondsAtFlag")]
        public static HttpResponseMessage Run([HttpTrigger(AuthorizationLevel.Function, "get",
            Route = "users/leaderboard/flag/")]HttpRequestMessage req, TraceWriter log)
        {
            try
            {
                List<AirsoftFunctionApp.Model.Users> list = new List<AirsoftFunctionApp.Model.Users>();

                using (SqlConnection myConnection = new SqlConnection(CONNECTIONSTRING))
                {
                    myConnection.Open();

                    using (SqlCommand myCommand = new SqlCommand())
                    {
                        myCommand.Connection = myConnection;
                        string myQuery = "SELECT TOP 100 UserID, Username, KmWalked, SecondsAtFlag FROM tblUser order by SecondsAtFlag DESC";
                        myCommand.CommandText = myQuery;

                        SqlDataReader reader = myCommand.ExecuteReader();
                        while (reader.Read())
                        {
                            Users user = new Users();
                            user.UserID = Guid.Parse(reader["UserID"].ToString());
                            user.Username = reader["Username"].ToString();
                            // A NULL KmWalked turns into an empty string here, which Double.Parse
                            // rejects, so a single such row makes the whole request return 500.
                            user.KmWalked = Double.Parse(reader["KmWalked"].ToString());
                            // SecondsAtFlag is kept as the column's text form rather than parsed
                            // into a number.
                            user.SecondsAtFlag = reader["SecondsAtFlag"].ToString();
                            list.Add(user);
                        }

                    }
                }
                // When the table has no rows, this still returns 200 with an empty list.
                return req.CreateResponse(HttpStatusCode.OK, list);

            }
            catch (Exception e)
            {
                return req.CreateResponse(HttpStatusCode.InternalServerError, "something went wrong");
            }
        }
    }
}
