/*
 * Builds REST request parts from RestItem key/value lists: a query string, an endpoint with its
 * {key} placeholders filled, a JSON object body or a JSON array of bodies.
 * WebEventSQLToRestItemList builds such a list from a comma-separated key string and a values
 * string. If either string is null or empty, it returns an empty list.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Serilog;

namespace TrackIS.SharedMethods
{
    public static class WebEventFunctions   
    {
        /// <summary>
        /// No URL encoding is applied: [(a,1),(b,2)] gives "?a=1&amp;b=2" once the trailing "&amp;"
        /// is removed, and an empty list gives an empty string.
        /// </summary>
        public static string QueryParameters(List<RestItem> QueryItemList)
        {
            string queryParameters = "";
            if (QueryItemList.Count > 0)
            {
                queryParameters += "?";
                QueryItemList.ForEach(item =>
                {
                    queryParameters += item.Key + "=" + item.Value + "&";
                });
                queryParameters = queryParameters.Remove(queryParameters.Length - 1);
            }
            return queryParameters;
        }

        public static string InsertUrlParameters(string endpoint, List<RestItem> UrlItemList)
        {

            // Every "{Key}" occurrence is replaced, so "/orders/{id}" with (id, 42) becomes
            // "/orders/42"; placeholders with no matching item stay as they are.
            UrlItemList.ForEach(item =>
            {
                endpoint = endpoint.Replace("{" + item.Key + "}", item.Value);
            });

            return endpoint;
        }

        public static string GetContent(List<RestItem> ContentItemList)
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();

            foreach (RestItem item in ContentItemList)
            {
                // Add throws ArgumentException on a repeated key.
                dict.Add(item.Key, item.Value);
            }
            return JsonConvert.SerializeObject(dict);
        }

        public static string GetContentList(List<List<RestItem>> ContentItemListList)
        {
            string contentJson = "[";
            ContentItemListList.ForEach((List<RestItem> ContentItemList) => {
                string content = GetContent(ContentItemList);
                contentJson += content;
                contentJson += ",";
            });
            // Drops the trailing comma; an empty outer list gives "[]".
            if (ContentItemListList.Count > 0)
            {
                contentJson = contentJson.Remove(contentJson.Length - 1);
            }
            contentJson += "]";
            return contentJson;
        }

        public static List<RestItem> WebEventSQLToRestItemList(string keys, string values)
        {
            List<RestItem> restItemList = new List<RestItem>();

            if (!string.IsNullOrEmpty(keys) && !string.IsNullOrEmpty(values))
            {
                // Trims braces at both ends, then splits on "},{", so "{1},{2}" becomes ["1",
                // "2"].
                List<string> valStrings = values.Trim('{', '}').Split(new string[] { "},{" }, StringSplitOptions.None).ToList();
                keys.Split(',').ToList().ForEach(item => restItemList.Add(new RestItem(item, "")));

                //če imajo ključi pri stringu vrednosti [{"KLJUČ1","KLJUČ2"},{"VREDNOST1","VREDNOST2"},{"VREDNOST3","VREDNOST4"}] lahko sestavimo dictionary
                if (valStrings.Count == restItemList.Count())
                {
                    // Keys "a,b" with values "{1},{2}" give a=1 and b=2, each key taking its whole
                    // group.
                    for (int i = 0; i < valStrings.Count; i++)
                    {
                        restItemList[i].Value = valStrings[i];
                    }
                }
                else //ali pa če niso ključi pri stringu vrednosti sestavimo "ročno" dict z istimi ključi [{"KLJUČ1","KLJUČ2","VREDNOST1","VREDNOST2","VREDNOST3","VREDNOST4"}] 
                {
                    // Splits the untrimmed values on commas and assigns them by position: keys
                    // "a,b" with "1,2,3" give a=1 and b=2 and drop 3, and keys past the last value
                    // keep an empty Value.
                    List<string> valStrings2 = values.Split(',').ToList();
                    for (int i = 0; i < valStrings2.Count && i < restItemList.Count; i++)
                    {
                        restItemList[i].Value = valStrings2[i];
                    }
                }
            }
            return restItemList;
        }
    }
}
