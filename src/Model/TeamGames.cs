/*
 * Link record that joins a team to a game by their IDs, with its own ID for the row.
 */
using System;
using Microsoft.Azure.WebJobs;
using Microsoft.Azure.WebJobs.Extensions.Http;
using Microsoft.Azure.WebJobs.Host;
using Newtonsoft.Json;
using System.Data.SqlClient;

namespace FunctionApp.Model
{
    class TeamGames
    {
        public Guid ID { get; set; }
        public Guid TeamID { get; set; }
        public Guid GameID { get; set; }
    }
}
