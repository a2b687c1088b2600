/*
 * Flat data holder that pairs a user's ID and username with the ID, name and color of a team.
 */
using System;
using Microsoft.Azure.WebJobs;
using Microsoft.Azure.WebJobs.Extensions.Http;
using Microsoft.Azure.WebJobs.Host;
using Newtonsoft.Json;
using System.Data.SqlClient;

namespace FunctionApp.Model
{
    class UsersInTeam
    {
        public Guid UserID { get; set; }
        public Guid TeamID { get; set; }
        public String Username { get; set; }
        public String TeamName { get; set; }
        public String TeamColor { get; set; }
    }
}
