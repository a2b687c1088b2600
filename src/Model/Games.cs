/*
 * Plain data holder for one game: its ID, date, active flag and the ID of its game leader.
 */
using System;
using Microsoft.Azure.WebJobs;
using Microsoft.Azure.WebJobs.Extensions.Http;
using Microsoft.Azure.WebJobs.Host;
using Newtonsoft.Json;
using System.Data.SqlClient;

namespace FunctionApp.Model
{
    class Games
    { 
        public Guid GameID { get; set; }
        public DateTime Date { get; set; }
        public bool IsActive { get; set; }
        public Guid GameLeaderID { get; set; }
    }
}
