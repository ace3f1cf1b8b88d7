/*
 * Posts a package name and the running assembly's four-part version as form fields to the
 * configured update server, and returns the last entry of the JSON array the server sends back.
 * Any exception, a non-success status, an empty body or an empty or null list all end in null, so
 * callers need only a null check.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

public static class ApiClient
{
    public static async Task<UpdateInfo> QueryAsync(string serchPackageName)
    {
        try
        {
            using var client = new HttpClient();
            var formContent = new List<KeyValuePair<string, string>>();
            formContent.Add(new KeyValuePair<string, string>($"serchPackageName", serchPackageName));

            var appInformation = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            var AssembluVersion = appInformation.Major.ToString() + "." + appInformation.Minor.ToString() + "." + appInformation.Build.ToString() + "." + appInformation.Revision.ToString();
            formContent.Add(new KeyValuePair<string, string>($"AssemblyVersion", AssembluVersion));

            using var clientVersionString = new HttpClient();
            clientVersionString.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
            // The request goes through the client that asks for JSON via its Accept header, with
            // the form fields URL-encoded in the body.
            using var request = new HttpRequestMessage(HttpMethod.Post, MasterVolumeHotkeyController.Models.SettingsIO.UpdateServerUrl)
            {
                Content = new FormUrlEncodedContent(formContent),
            };

            // Take out the response JSON by asynchronous method 
            using var response = await clientVersionString.SendAsync(request);

            // Process if successful 
            if (response.IsSuccessStatusCode)
            {
                // String to extract JSON. 
                var jsonResult = response.Content.ReadAsStringAsync().Result;

                // Object to extract the JSON string. 
                if (!string.IsNullOrEmpty(jsonResult))
                {
                    var dataList = Newtonsoft.Json.JsonConvert.DeserializeObject<List<UpdateInfo>>(jsonResult);
                    // The server returns a list, and only its last element is used; a list that
                    // ends in a null entry is treated like an empty one.
                    if (dataList != null && dataList.LastOrDefault() != null)
                    {
                        return dataList.LastOrDefault();
                    }
                }
            }
        }
        catch(System.Exception) { }

        // Reached on every failure path as well as on success without data.
        return null;
    }
}
