/*
 * Drives the functions over HTTP through the fixture's client and checks each effect twice: in the
 * response body and, through a second SQLite connection, in the rows themselves. All tests share
 * one host and one database file, so rows from other tests stay in the tables and each check looks
 * only at the ids it made.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using AirsoftFunctionApp.Model;
using Microsoft.Data.Sqlite;
using Newtonsoft.Json;
using Xunit;

namespace FunctionApp.Tests
{
    public class FunctionTests : IClassFixture<HostFixture>
    {
        private readonly HostFixture fixture;

        public FunctionTests(HostFixture fixture)
        {
            this.fixture = fixture;
        }

        /// <summary>
        /// The status is asserted before the body is read, and the body comes back as raw text, so
        /// a JSON string answer keeps its quotes, as in the "Username exists" check.
        /// </summary>
        private async Task<string> Send(HttpMethod method, string route, object body = null, HttpStatusCode expected = HttpStatusCode.OK)
        {
            var request = new HttpRequestMessage(method, route);
            if (body != null)
                request.Content = new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json");
            var response = await fixture.Client.SendAsync(request);
            Assert.Equal(expected, response.StatusCode);
            return await response.Content.ReadAsStringAsync();
        }

        private object Query(string sql, object id)
        {
            using (var conn = new SqliteConnection(fixture.ConnectionString))
            {
                conn.Open();
                var cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                // The id is bound as its string, matching the text form in which the SqlClient
                // stub stores every Guid.
                cmd.Parameters.AddWithValue("@id", id.ToString());
                // ExecuteScalar gives the first column of the first row, or null when there is
                // none; COUNT(*) comes back as a long, hence 0L below.
                return cmd.ExecuteScalar();
            }
        }

        private void AssertHashOf(string password, Guid id)
        {
            // The stored value splits as iterations:salt:hash, and the hash is derived again with
            // that salt and count and the same SHA-256, 32-byte settings; a match shows the
            // password was stored hashed.
            var parts = ((string)Query("SELECT Password FROM TblUser WHERE UserID = @id", id)).Split(':');
            var hash = Rfc2898DeriveBytes.Pbkdf2(password, Convert.FromBase64String(parts[1]), int.Parse(parts[0]), HashAlgorithmName.SHA256, 32);
            Assert.Equal(parts[2], Convert.ToBase64String(hash));
        }

        private async Task<Guid> AddUser(double kmWalked = 0, string secondsAtFlag = "0")
        {
            var id = Guid.NewGuid();
            // The username carries the fresh id, so users made by different tests never collide on
            // a taken name in the shared table.
            var user = new Users { UserID = id, Username = "user " + id, Password = "secret", KmWalked = kmWalked, SecondsAtFlag = secondsAtFlag };
            Assert.Equal(JsonConvert.SerializeObject(id), await Send(HttpMethod.Post, "User/", user));
            return id;
        }

        private async Task<List<Guid>> Leaderboard(string route)
        {
            var users = JsonConvert.DeserializeObject<List<Users>>(await Send(HttpMethod.Get, route));
            return users.ConvertAll(user => user.UserID);
        }

        [Fact]
        public async Task PostUserStoresTheUser()
        {
            var id = await AddUser();
            Assert.Equal("user " + id, Query("SELECT Username FROM TblUser WHERE UserID = @id", id));
            AssertHashOf("secret", id);
        }

        [Fact]
        public async Task PostUserWithATakenUsernameStoresNothing()
        {
            var first = await AddUser();
            // Same username as the first user but a new id; a count of 0 for that id shows the
            // insert was refused, not just answered with an error.
            var second = new Users { UserID = Guid.NewGuid(), Username = "user " + first, Password = "other", SecondsAtFlag = "0" };
            Assert.Equal("\"Username exists\"", await Send(HttpMethod.Post, "User/", second));
            Assert.Equal(0L, Query("SELECT COUNT(*) FROM TblUser WHERE UserID = @id", second.UserID));
        }

        [Fact]
        public async Task PostTeamStoresTheTeam()
        {
            var team = new Teams { TeamID = Guid.NewGuid(), TeamName = "Red", TeamColor = "#ff0000" };
            Assert.Equal(JsonConvert.SerializeObject(team.TeamID), await Send(HttpMethod.Post, "Team/", team));
            Assert.Equal("#ff0000", Query("SELECT TeamColor FROM TblTeam WHERE TeamID = @id", team.TeamID));
        }

        [Fact]
        public async Task PostTeamToGameStoresTheRow()
        {
            var id = Guid.NewGuid();
            var gameId = Guid.NewGuid();
            await Send(HttpMethod.Post, "Game/Team", new { ID = id, TeamID = Guid.NewGuid(), GameID = gameId });
            Assert.Equal(gameId.ToString(), Query("SELECT GameID FROM TblTeamGames WHERE ID = @id", id));
        }

        [Fact]
        public async Task PostUserToTeamStoresTheRowUnderANewId()
        {
            var userId = Guid.NewGuid();
            await Send(HttpMethod.Post, "team/user/", new { UserID = userId, TeamID = Guid.NewGuid() });
            // The body sends no ID, so the row is found by its user id, and its ID must have been
            // filled with a non-empty Guid.
            var id = Guid.Parse((string)Query("SELECT ID FROM TblTeamUsers WHERE UserID = @id", userId));
            Assert.NotEqual(Guid.Empty, id);
        }

        [Fact]
        public async Task PostUsersToTeamStoresTheRow()
        {
            var id = Guid.NewGuid();
            var userId = Guid.NewGuid();
            var teamId = Guid.NewGuid();
            await Send(HttpMethod.Post, "team/users/" + teamId + "/" + userId, new { ID = id, UserID = userId, TeamID = teamId });
            Assert.Equal(userId.ToString(), Query("SELECT UserID FROM TblTeamUser WHERE ID = @id", id));
        }

        [Fact]
        public async Task PostLocationStoresItWithATimeStamp()
        {
            var answer = await Send(HttpMethod.Post, "Location", new { UserID = Guid.NewGuid(), Longitude = 4.5, Latitude = 52.1 });
            var id = JsonConvert.DeserializeObject<Guid>(answer);
            Assert.NotNull(Query("SELECT TimeStamp FROM TblLocation WHERE LocationID = @id", id));
        }

        [Fact]
        public async Task KmLeaderboardListsTheMostWalkedFirst()
        {
            var low = await AddUser(kmWalked: 3.5);
            var high = await AddUser(kmWalked: 12.25);
            var ids = await Leaderboard("users/leaderboard/km/");
            // Only the relative order is checked, since users from other tests are in the list
            // too: high at index 2 and low at 5 passes, while a missing high gives -1 and fails.
            Assert.True(ids.IndexOf(high) >= 0 && ids.IndexOf(high) < ids.IndexOf(low));
        }

        [Fact]
        public async Task FlagLeaderboardListsTheLongestAtTheFlagFirst()
        {
            var low = await AddUser(secondsAtFlag: "9");
            // SecondsAtFlag is text: sorted as strings, "9" comes after "40" and low would lead,
            // so this pair fails unless the order is numeric.
            var high = await AddUser(secondsAtFlag: "40");
            var ids = await Leaderboard("users/leaderboard/flag/");
            Assert.True(ids.IndexOf(high) >= 0 && ids.IndexOf(high) < ids.IndexOf(low));
        }

        [Fact]
        public async Task LeaderboardsAnswerAnErrorWithoutItsDetails()
        {
            var id = Guid.NewGuid();
            // The row has only an id and a username, with its other columns null, and the test
            // expects this row to make both leaderboards answer 500.
            Query("INSERT INTO TblUser (UserID, Username) VALUES (@id, @id)", id);
            try
            {
                foreach (var route in new[] { "users/leaderboard/km/", "users/leaderboard/flag/" })
                    Assert.Equal("\"something went wrong\"", await Send(HttpMethod.Get, route, null, HttpStatusCode.InternalServerError));
            }
            finally
            {
                // Removed in finally even when an assert fails, since a row left behind would
                // break the other leaderboard tests on this table.
                Query("DELETE FROM TblUser WHERE UserID = @id", id);
            }
        }

        [Fact]
        public async Task UpdateKmWalkedStoresTheNewDistance()
        {
            var id = await AddUser();
            // The user/username/ route is the one that sets KmWalked, and it answers with the
            // user's id.
            Assert.Equal(JsonConvert.SerializeObject(id), await Send(HttpMethod.Put, "user/username/", new { UserID = id, KmWalked = 42.5 }));
            Assert.Equal(42.5, Query("SELECT KmWalked FROM TblUser WHERE UserID = @id", id));
        }

        [Fact]
        public async Task UpdatePasswordStoresTheNewPassword()
        {
            var id = await AddUser();
            Assert.Equal(JsonConvert.SerializeObject(id), await Send(HttpMethod.Put, "user/password", new { UserID = id, Password = "changed" }));
            AssertHashOf("changed", id);
        }

        [Fact]
        public async Task FailedWritesAnswerAServerError()
        {
            // A UserID that is not a Guid; each of the four writes must answer 500 for it.
            var bad = new { UserID = "nope" };
            await Send(HttpMethod.Post, "User/", bad, HttpStatusCode.InternalServerError);
            await Send(HttpMethod.Put, "user/password", bad, HttpStatusCode.InternalServerError);
            await Send(HttpMethod.Put, "user/username/", bad, HttpStatusCode.InternalServerError);
            await Send(HttpMethod.Put, "location/km/" + Guid.NewGuid(), bad, HttpStatusCode.InternalServerError);
        }

        [Fact]
        public async Task UpdateUsernameStoresTheDistanceOfTheRoutesUser()
        {
            var id = await AddUser();
            // The user is taken from the route id, not from the body, which carries only the new
            // distance.
            await Send(HttpMethod.Put, "location/km/" + id, new { KmWalked = 8.0 });
            Assert.Equal(8.0, Query("SELECT KmWalked FROM TblUser WHERE UserID = @id", id));
        }
    }
}
