/*
 * Flat data holder that combines a user's ID and username with one location's ID, coordinates and
 * timestamp.
 */
using System;
using Microsoft.Azure.WebJobs;
using Microsoft.Azure.WebJobs.Extensions.Http;
using Microsoft.Azure.WebJobs.Host;
using Newtonsoft.Json;
using System.Data.SqlClient;

namespace FunctionApp.Model
{
    class UserAndLocation
    {
        public Guid UserID { get; set; }
        public Guid LocationID { get; set; }
        public String Username { get; set; }
        /// <summary>
        /// Longitude and Latitude are float here, the same as in Location.
        /// </summary>
        public float Longitude { get; set; }
        public float Latitude { get; set; }
        public DateTime TimeStamp { get; set; }
    }
}
