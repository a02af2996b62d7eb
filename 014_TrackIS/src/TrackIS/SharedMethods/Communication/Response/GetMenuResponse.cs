/*
 * Response to a menu request: a list of items, each with a title and an integer action type, plus
 * a result message and its details text.
 */
using System.Collections.Generic;

namespace TrackIS.SharedMethods.Communication.Response
{
    public class GetMenuResponse
    {
        public class MenuItem
        {
            public string title { get; set; }
            public int action_type { get; set; }
        }
        public List<MenuItem> MenuItems { get; set; }
        public string ResultMessage {get;set;}
        public string ResultMessageDetails { get; set; }
    }
}
