/*
 * Registers a user: the JSON body becomes a Users object whose fields are inserted into TblUser,
 * with the password replaced by the result of PasswordHash.Of. On success the user's id is
 * returned. A duplicate-key error from SQL Server is reported as a 200 with the text "Username
 * exists", and any other exception, malformed JSON included, yields a 500 with a generic message.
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
    public static class PostUser
    {
        private static string CONNECTIONSTRING = System.Environment.GetEnvironmentVariable("ConnectionString");
        [FunctionName("PostUser")]
        public static async System.Threading.Tasks.Task<HttpResponseMessage> RunAsync([HttpTrigger(AuthorizationLevel.Function, "post", Route = "User/")]HttpRequestMessage req, TraceWriter log)
        {
            string data = await req.Content.ReadAsStringAsync();

            // Deserialization sits inside the try, so bad JSON lands in the general catch rather
            // than escaping the function.
            try {
                var user = JsonConvert.DeserializeObject<Users>(data);
                using (SqlConnection conn = new SqlConnection(CONNECTIONSTRING))
                {
                    conn.Open();
                    using (SqlCommand cmd = new SqlCommand())
                    {
                        cmd.Connection = conn;

                        string newUser = "INSERT INTO TblUser VALUES (@UserID,@UserName, @Password, @KmWalked,@SecondsAtFlag)";
                        cmd.CommandText = newUser;
                        cmd.Parameters.AddWithValue("@UserID", user.UserID);
                        cmd.Parameters.AddWithValue("@UserName", user.Username);
                        // Only the output of PasswordHash.Of is stored, and the password text from
                        // the body is not written to the table.
                        cmd.Parameters.AddWithValue("@Password", PasswordHash.Of(user.Password));
                        cmd.Parameters.AddWithValue("@KmWalked", user.KmWalked);
                        cmd.Parameters.AddWithValue("@SecondsAtFlag", user.SecondsAtFlag);
                        cmd.ExecuteNonQuery();
                    }

                    return req.CreateResponse(HttpStatusCode.OK, user.UserID);
                }
            }
            catch (SqlException ex) when (ex.Number == 2627 || ex.Number == 2601)
            {

                // 2627 and 2601 are SQL Server's errors for a violated unique constraint and a
                // violated unique index. Any such collision, whichever column caused it, is
                // reported as an existing username with status 200, so clients must read the body
                // to tell it apart from success.
                return req.CreateResponse(HttpStatusCode.OK, "Username exists");
            }
            catch (Exception ex)
            {
                // Covers every other failure, including connection and deserialization errors, and
                // gives no detail to the caller.
                return req.CreateResponse(HttpStatusCode.InternalServerError, "something went wrong");
            }
        }
    }
}
