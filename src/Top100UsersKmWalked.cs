/*
 * Serves a leaderboard: it reads at most 100 rows of tblUser ordered by KmWalked, highest first,
 * and returns them as a JSON list of Users. Each row is copied field by field through its string
 * form. The password column is not copied, so it never appears in the response. Any failure, from
 * connecting to parsing a row, discards the partial list and returns a 500 with a generic message.
 */
using System;
using System.Collections.Generic;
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
    public static class Top100UsersKmWalked
    {
        private static string CONNECTIONSTRING = System.Environment.GetEnvironmentVariable("ConnectionString");

        [FunctionName("Top100UsersKmWalked")]
        public static HttpResponseMessage Run([HttpTrigger(AuthorizationLevel.Function, "get", Route = "users/leaderboard/km/")]HttpRequestMessage req, TraceWriter log)
        {
           
            try
            {
                List<Users> TopUsers = new List<Users>();
                using (SqlConnection conn = new SqlConnection(CONNECTIONSTRING))
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand())
                    {
                        cmd.Connection = conn;

                        // TOP 100 with DESC keeps the 100 largest distances, and ties at the
                        // cutoff are broken by whatever order the server returns.
                        string getTopUsers = "SELECT TOP 100 * FROM tblUser order by KmWalked DESC";
                        cmd.CommandText = getTopUsers;
                        SqlDataReader sqlDataReader = cmd.ExecuteReader();
                        while (sqlDataReader.Read())
                        {
                            Users u = new Users();
                            // Each value passes through ToString and is parsed back. A NULL column
                            // becomes an empty string, on which Guid.Parse and Double.Parse throw,
                            // sending the request to the 500 branch.
                            u.UserID = Guid.Parse(sqlDataReader["UserID"].ToString());
                            u.Username = sqlDataReader["Username"].ToString();

                            u.KmWalked = Double.Parse(sqlDataReader["KmWalked"].ToString());
                            // SecondsAtFlag is kept in the string form the reader produced, so it
                            // is not parsed.
                            u.SecondsAtFlag = sqlDataReader["SecondsAtFlag"].ToString();
                            TopUsers.Add(u);
                        }
                    }

                }

              // An empty table gives an empty list with status 200.
              return req.CreateResponse(HttpStatusCode.OK, TopUsers);
            }
            catch (Exception ex)
            {

                // The exception is dropped, so the caller gets the same message for every kind of
                // failure.
                return req.CreateResponse(HttpStatusCode.InternalServerError, "something went wrong");
            }



        }
    }

    
}
