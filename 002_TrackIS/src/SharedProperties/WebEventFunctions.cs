using System.Collections.Generic;


namespace TrackIS.SharedProperties
{
    public static class WebEventFunctions
    {
        /// <summary>
        /// Prepares query parameters
        /// </summary>
        /// <param name="QueryItemList">List of Key/Value pairs to be used in query parameters</param>
        /// <returns></returns>
        public static string QueryParameters(List<RestItem> QueryItemList)
        {
            string queryParameters = "";
            if (QueryItemList.Count > 0)
            {
                queryParameters += "?";
                QueryItemList.ForEach(delegate (RestItem item) {
                    queryParameters += item.Key + "=" + item.Value + "&";
                });
                queryParameters = queryParameters.Remove(queryParameters.Length - 1);
            }
            return queryParameters;
        }

        /// <summary>
        /// Inserts Url Parameters
        /// </summary>
        /// <param name="endpoint">The Endpoint to insert url parametrs in</param>
        /// <param name="UrlItemList">List of Query Paramaters</param>
        /// <returns></returns>
        public static string InsertUrlParameters(string endpoint, List<RestItem> UrlItemList)
        {
            UrlItemList.ForEach(delegate (RestItem item)
            {
                endpoint = endpoint.Replace("{" + item.Key + "}", item.Value);
            });
            return endpoint;
        }

        /// <summary>
        /// Gets the Content for communicatio with REST API.
        /// </summary>
        /// <param name="ContentItemList">A List of Content items</param>
        /// <returns></returns>
        public static string GetContent(List<RestItem> ContentItemList)
        {
            string json;
            Dictionary<string, string> ContentList = new Dictionary<string, string>();
            foreach (RestItem rItem in ContentItemList)
            {
                ContentList.Add(rItem.Key, rItem.Value);
            }
           
               json = Newtonsoft.Json.JsonConvert.SerializeObject(ContentList);
            
           
            return json;
        }


    }

    public enum InputEventType { IO_PORT, DATABASE, SIEMENS, WEB_API }

    public enum OutputEventType { IO_PORT, DATABASE, SIEMENS, WEB_API }

    public enum RequestType { GET, POST }

    public enum ActionType
    {
        SELVIREN_DELOVNI_NALOGI = 10001,
        /// <summary>
        /// Naprava za zapisovanje uparjanj oz sprememb na tag-ih
        /// </summary>
        RFID_UPARJANJE = 10002
    }
}
