/*
 * Response carrying a list of menu items, each with a title and an integer action type, plus
 * result message text and details.
 */
using System.Collections.Generic;

namespace TrackIS.SharedProperties.Communication.Response
{
    public class GetMenuResponse
    {
        public List<MenuItem> MenuItems { get; set; }
        public string ResultMessage { get; set; }
        public string ResultMessageDetails { get; set; }

        public class MenuItem
        {
            public string title;
            public int action_type;
        }

    }
}
