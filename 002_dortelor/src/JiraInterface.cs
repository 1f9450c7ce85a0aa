/*
 * Provides an in-game GUI panel that files a bug issue on a Jira server and attaches diagnostic
 * files to it. DrawDisplay runs on each GUI pass and shows buttons that start coroutines through
 * CoroutineManager. SubmitNewTicketToJira posts a fixed issue body, and if that succeeds it waits
 * on PostFilesToTicket, which uploads the attachments one after another. The coroutines write the
 * shared fields response, currentStatus and currentState, and the display reads them.
 * GetLoginFormatted loads the login and URL from tuning the first time a request is built.
 */
using UnityEngine;
using System.Collections;
using System.Text;
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using dalnevex.soccer;

public class JiraInterface
{
  /// <summary>
  /// Chooses what DrawDisplay renders: Idle and ReceivedResponse show the same controls, while
  /// RequestSent shows only progress text.
  /// </summary>
  public enum JiraPostState
  {
    Idle,
    RequestSent,
    ReceivedResponse
  }

  private JiraInterface.JiraPostState currentState;
  private InGameConsole console;
  private bool enabled;
  private string loginCredentials = "username:password";
  private string projectName = "BBF";
  private string jiraUrl = string.Empty;
  /// <summary>
  /// Parsed and sent unchanged for every submission, so each new issue gets the same summary,
  /// project and type.
  /// </summary>
  private string baseIssue = "{\"fields\": { \"project\":{  \"key\": \"BBF\" },\"summary\": \"Untitled Issue\", \"description\": \"\", \"issuetype\": {\"name\": \"Bug\"}}}";
  /// <summary>
  /// Collects the last issue reply plus one appended line per attachment result, and the panel
  /// displays it.
  /// </summary>
  private string response = string.Empty;
  private string currentStatus = string.Empty;

  /// <summary>
  /// Bound to the text area, so the player can type a ticket key to attach logs to.
  /// </summary>
  private string ticketId = "BBF-";

  public JiraInterface(InGameConsole console)
  {
    this.console = console;
  }

  public void DrawDisplay(GUIStyle log)
  {
    // jiraUrl stays empty until the first request, so until then enabled follows the tuning login
    // name on every pass. After loading, only GetLoginFormatted updates it.
    if (string.IsNullOrEmpty(jiraUrl))
    {
      enabled = !string.IsNullOrEmpty(GameStateManager.Instance.tuning.clientdisplay.JiraLoginName);
    }
    if (!enabled)
    {
      return;
    }
    switch (currentState)
    {
      // Idle shows the post buttons too, so a failed submission can be retried.
      case JiraInterface.JiraPostState.Idle:
        DisplayReceivedResponse(log);
        break;
      case JiraInterface.JiraPostState.RequestSent:
        DisplayRequestSent(log);
        break;
      case JiraInterface.JiraPostState.ReceivedResponse:
        DisplayReceivedResponse(log);
        break;
    }
  }

  private void DisplayRequestSent(GUIStyle log)
  {
    GUILayout.Label("Awaiting response from server... \n" + currentStatus + "\n\n" + response, log);
  }

  private void DisplayReceivedResponse(GUIStyle log)
  {
    GUILayout.Label(response, log);
    if (GUILayout.Button("Post Issue to Jira"))
    {
      CoroutineManager.StartCoroutine(SubmitNewTicketToJira());
    }
    GUILayout.Space(50f);
    if (GUILayout.Button("Post Logs to Jira Ticket"))
    {
      // With projectName "BBF", "BBF-" and "XYZ-7" are ignored and "BBF-12" uploads. The state is
      // not switched to RequestSent, so the buttons stay usable while the upload runs.
      if (!ticketId.Equals(projectName + "-") && ticketId.StartsWith(projectName))
      {
        response = string.Empty;
        CoroutineManager.StartCoroutine(PostFilesToTicket(ticketId));
      }
    }
    GUILayout.Space(50f);
    ticketId = GUILayout.TextArea(ticketId);
  }

  /// <summary>
  /// Builds the Basic auth value: "name:pass" is turned into ASCII bytes and Base64-encoded.
  /// Characters outside ASCII become '?' before encoding.
  /// </summary>
  private string GetLoginFormatted()
  {
    if (string.IsNullOrEmpty(jiraUrl))
    {
      enabled = !string.IsNullOrEmpty(GameStateManager.Instance.tuning.clientdisplay.JiraLoginName);
      loginCredentials = GameStateManager.Instance.tuning.clientdisplay.JiraLoginName + ":" + GameStateManager.Instance.tuning.clientdisplay.JiraLoginPassword;
      jiraUrl = GameStateManager.Instance.tuning.clientdisplay.JiraUrl;
    }
    return Convert.ToBase64String(UTF8Encoding.ASCII.GetBytes(loginCredentials.ToCharArray()));
  }

  private IEnumerator SubmitNewTicketToJira()
  {
    currentStatus = string.Empty;
    currentState = JiraInterface.JiraPostState.RequestSent;
    bool result = false;
    string id = string.Empty;
    currentStatus = "Submitting Issue";
    // The callback closes over result and id, so both are set by the time this yield resumes.
    yield return CoroutineManager.StartCoroutine(PostToJira(delegate(bool success, string ticketId)
    {
      result = success;
      id = ticketId;
    }));
    if (result)
    {
      yield return CoroutineManager.StartCoroutine(PostFilesToTicket(id));
      // ReceivedResponse is set only after every attachment attempt has finished, so progress text
      // stays visible until then.
      currentState = JiraInterface.JiraPostState.ReceivedResponse;
    }
    else
    {
      currentState = JiraInterface.JiraPostState.Idle;
    }
  }

  /// <summary>
  /// Each upload is awaited in turn, and its success is ANDed into result. A failed file does not
  /// stop the later ones; it only adds the incomplete notice at the end.
  /// </summary>
  private IEnumerator PostFilesToTicket(string id)
  {
    bool result = true;
    // The log file is read through a file URL. A read error or an empty file is skipped and counts
    // as a failure.
    if (DebugLogger.IsActive())
    {
      currentStatus = "Issue submitted with id: " + id + ", submitting LogFileInformation.txt";
      WWW localFile = new WWW("file:///" + DebugLogger.instance.GetPath());
      yield return localFile;
      byte[] bytesToSend = string.IsNullOrEmpty(localFile.error) ? localFile.bytes : new byte[0];
      if (bytesToSend.Length > 0)
      {
        yield return CoroutineManager.StartCoroutine(PostFileToJira(id, localFile.bytes, "LogFileInformation.txt", delegate(bool success)
        {
          result = (result && success);
        }));
      }
      else
      {
        result = false;
      }
    }
    currentStatus = "Issue submitted with id: " + id + ", submitting ClientGameState.json";
    // If there is no proxy this is empty, and an empty attachment is still posted.
    string playerInfo = RetrieveClientGameState();
    yield return CoroutineManager.StartCoroutine(PostFileToJira(id, UTF8Encoding.ASCII.GetBytes(playerInfo.ToCharArray()), "ClientGameState.json", delegate(bool success)
    {
      result = (result && success);
    }));
    currentStatus = "Issue submitted with id: " + id + ", submitting ClientInformation.json";
    string playerids = RetrieveClientInformation();
    yield return CoroutineManager.StartCoroutine(PostFileToJira(id, UTF8Encoding.ASCII.GetBytes(playerids.ToCharArray()), "ClientInformation.json", delegate(bool success)
    {
      result = (result && success);
    }));
    currentStatus = "Issue submitted with id: " + id + ", submitting ConsoleLogs.txt";
    List<byte> byteList = RetrieveConsoleLogs();
    yield return CoroutineManager.StartCoroutine(PostFileToJira(id, byteList.ToArray(), "ConsoleLogs.txt", delegate(bool success)
    {
      result = (result && success);
    }));
    currentStatus = "Issue submitted with id: " + id + ", submitting ServerPlayerInformation.txt";
    byte[] sentBytes = new byte[0];
    // Runs on the sky client's coroutine host. sentBytes is filled only when iError is 0, so
    // otherwise the server state upload is skipped and marked failed.
    yield return SkyApiSports.GetSkyClient().StartCoroutine(SkyApiSports.GetServerGameState(delegate(int iError, SportsData.GameStateData gameState)
    {
      if (iError == 0)
      {
        sentBytes = UTF8Encoding.ASCII.GetBytes(JObject.FromObject(gameState).ToString());
      }
    }));
    if (sentBytes.Length > 0)
    {
      yield return CoroutineManager.StartCoroutine(PostFileToJira(id, sentBytes, "ServerGameState.json", delegate(bool success)
      {
        result = (result && success);
      }));
    }
    else
    {
      result = false;
    }
    if (!result)
    {
      response += "\n Incomplete submission, some files may not have been uploaded!";
    }
    yield break;
  }

  /// <summary>
  /// Exceptions, errors, asserts and warnings get their stack trace and a blank line; other entries
  /// get only the message line.
  /// </summary>
  private List<byte> RetrieveConsoleLogs()
  {
    List<byte> list = new List<byte>();
    int count = console.Logs.Count;
    for (int i = 0; i < count; i++)
    {
      if (console.Logs[i].type == LogType.Exception || console.Logs[i].type == LogType.Error || console.Logs[i].type == LogType.Assert || console.Logs[i].type == LogType.Warning)
      {
        list.AddRange(UTF8Encoding.ASCII.GetBytes((console.Logs[i].condition + "\n   StackTrace: \n   " + console.Logs[i].stackTrace + "\n\n").ToCharArray()));
      }
      else
      {
        list.AddRange(UTF8Encoding.ASCII.GetBytes((console.Logs[i].condition + "\n").ToCharArray()));
      }
    }
    return list;
  }

  private string RetrieveClientGameState()
  {
    string result = string.Empty;
    SportsData.GameStateProxy gameStateProxy = GameStateManager.Instance.GetGameStateProxy(SportsData.TeamType.Me);
    if (gameStateProxy != null)
    {
      result = gameStateProxy.ToJson();
    }
    return result;
  }

  private string RetrieveClientInformation()
  {
    string str = string.Empty;
    SportsData.GameStateProxy gameStateProxy = GameStateManager.Instance.GetGameStateProxy(SportsData.TeamType.Me);
    if (gameStateProxy != null)
    {
      // Yields text such as "Team ID: 42\nPrivate Code: abc\n\n\n". A missing user leaves only the
      // first line.
      str = str + "Team ID: " + gameStateProxy.id + "\n";
      SportsData.UserData user = gameStateProxy.user;
      if (user != null)
      {
        str = str + "Private Code: " + user.privateCode + "\n\n\n";
      }
    }
    return str;
  }

  private IEnumerator PostToJira(Action<bool, string> callBack)
  {
    // Round-trips the template through JObject, so the body sent is the re-serialized JSON rather
    // than the raw string.
    JObject jobj = JObject.Parse(this.baseIssue);
    byte[] sentBytes = UTF8Encoding.ASCII.GetBytes(jobj.ToString());
    Dictionary<string, string> headers = new Dictionary<string, string>();
    headers.Add("Authorization", "Basic  " + GetLoginFormatted());
    headers.Add("Content-Type", "application/json");
    WWW call = new WWW(jiraUrl, sentBytes, headers);
    yield return call;
    if (string.IsNullOrEmpty(call.error))
    {
      string response = UTF8Encoding.Default.GetString(call.bytes);
      Debug.Log("Response: " + response);
      JObject responseJson = JObject.Parse(response);
      // The reply's "key" field becomes the ticket id passed on to the attachment uploads.
      string ticketId = responseJson.Value<string>("key");
      this.response = response;
      callBack(true, ticketId);
    }
    else
    {
      Debug.Log("Error: " + call.error);
      // Replaces rather than appends, so the panel shows only this error.
      this.response = call.error;
      Debug.Log("No Response ");
      callBack(false, string.Empty);
    }
  }

  private IEnumerator PostFileToJira(string itemId, byte[] fileContents, string fileName, Action<bool> callBack)
  {
    Dictionary<string, string> headers = new Dictionary<string, string>();
    headers.Add("Authorization", "Basic  " + GetLoginFormatted());
    headers.Add("X-Atlassian-Token", "nocheck");
    headers.Add("Content-Type", "multipart/form-data");
    WWWForm form = new WWWForm();
    form.AddBinaryData("file", fileContents, fileName);
    // Form headers overwrite same-named entries, so the form's own Content-Type replaces the plain
    // multipart value set above.
    foreach (DictionaryEntry head in form.headers)
    {
      headers[Convert.ToString(head.Key)] = Convert.ToString(head.Value);
    }
    // The URL is plain concatenation: jiraUrl "…/issue/" with "BBF-12" gives
    // "…/issue/BBF-12/attachments".
    WWW call = new WWW(jiraUrl + itemId + "/attachments", form.data, headers);
    yield return call;
    if (string.IsNullOrEmpty(call.error))
    {
      string response = UTF8Encoding.Default.GetString(call.bytes);
      Debug.Log("Response: " + response);
      // Appends, so after a full run response lists one line per file after the issue reply.
      this.response += "\n" + fileName + " Success.";
      callBack(true);
    }
    else
    {
      Debug.Log("Error: " + call.error);
      this.response = this.response + "\n" + call.error + " - " + fileName + " Failed";
      Debug.Log("No Response ");
      callBack(false);
    }
  }
}
