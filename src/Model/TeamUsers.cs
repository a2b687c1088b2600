/*
 * Public link record that joins a user to a team by their IDs, with its own ID for the link.
 */
using System;
using Microsoft.Azure.WebJobs;
using Microsoft.Azure.WebJobs.Extensions.Http;
using Microsoft.Azure.WebJobs.Host;
using Newtonsoft.Json;
using System.Data.SqlClient;

namespace FunctionApp.Model
{
    public class TeamUsers
    {
        public Guid ID { get; set; }
        public Guid UserID { get; set; }

        public Guid TeamID { get; set; }

    }
}
