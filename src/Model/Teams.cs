/*
 * Data shape of a team: a Guid key, a name and a colour.
 */
using System;

namespace AirsoftFunctionApp.Model
{
    public class Teams
    {
        public Guid TeamID { get; set; }
        public string TeamName { get; set; }
        public string TeamColor { get; set; }
    }
}
