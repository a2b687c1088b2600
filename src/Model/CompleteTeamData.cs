/*
 * Plain data holder that combines a team's ID, name and color with the fields of the game it
 * belongs to.
 */
using System;
using Microsoft.Azure.WebJobs;
using Microsoft.Azure.WebJobs.Extensions.Http;
using Microsoft.Azure.WebJobs.Host;
using Newtonsoft.Json;
using System.Data.SqlClient;

namespace FunctionApp.Model
{
    class CompleteTeamData
    {
        public Guid TeamID { get; set; }
        public Guid GameID { get; set; }
        public string TeamName { get; set; }
        public string TeamColor { get; set; }
        /// <summary>
        /// Date, isActive and GameLeaderID carry the same game fields that Games holds.
        /// </summary>
        public DateTime Date { get; set; }
        public bool isActive { get; set; }
        public Guid GameLeaderID { get; set; }
    }
}
