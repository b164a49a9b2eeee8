/*
 * Starts an external Java viewer process, controls it over JSON-RPC on a localhost HTTP port, and
 * reports what happens to the parent form. setProperties must run before InitAutovue, which reads
 * configuration keys from the stored dictionary. setWindowIDTarget must also run first, because
 * InitAutovue writes to the combo box. InitAutovue launches the process, polls until the port
 * answers, and then starts CNotificationHandler. That handler repeatedly asks the viewer for
 * pending events and feeds them back through getVueEvents and onEvent. Every other command goes
 * through ProcessHTTPRequest, with the target window taken from the shared currentWindowID.
 */
namespace DotNetDemoApp
{
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Net;
    using System.IO;
    using System.Windows.Forms;
    using System;
    using System.Web.Script.Serialization;
    using System.Threading;
    
/// <summary>
/// Keeps one viewer process per instance, along with the list of viewer window IDs shown in the
/// form's combo box.
/// </summary>
class CJVueAppLib
{
		// Private Variables //
		
		private Autovue parent =null;
		/// <summary>
		/// Set true only after the process starts and answers init, and cleared by terminate or by
		/// the notification loop; ProcessHTTPRequest sends nothing while it is false.
		/// </summary>
		private bool bAutovueActivated = false;
		/// <summary>
		/// Must contain JSONRPC_PORT, VERBOSE, INSTALLDIR and JAVACONSOLE, because InitAutovue
		/// indexes each key directly and a missing key throws KeyNotFoundException.
		/// </summary>
		private Dictionary<string, string> properties = null;
		private string printOptions;
		private string JSONRPCPort;
		private string Verbose;
		private string installDir;
		private string autovuePropertiesFile;
		private Process JVueProcess = null;
		private string bJavaConsole;
		private CNotificationHandler notificationHandler = null;
		/// <summary>
		/// The text "null" marks the main viewer window; currentWindowIDString turns it into a bare
		/// JSON null instead of a quoted ID.
		/// </summary>
		private string currentWindowID = "null";
		/// <summary>
		/// Bit 1 enables the report of file events and bit 2 the report of markup events; for
		/// example, 3 reports both and 2 reports only markup.
		/// </summary>
		private Int32 eventTypesFlag = 0;
		private string bDefaultPrintSettings;
		/// <summary>
		/// Lists every window ID opened by openWindow; closeWindow and terminate remove entries
		/// from it.
		/// </summary>
		private System.Windows.Forms.ComboBox windowIDTarget;

		public void terminate()
		{
			// The activation flag is true only after JVueProcess was started, so this guard also
			// keeps the HasExited check below off a null process.
			if (!bAutovueActivated) {
				return;
			}
			// Stops the poll loop before sending closeAutoVue, so FinishWebRequest does not start
			// a new getNextEvents request to a closing viewer.
			if (notificationHandler != null && notificationHandler.isActive()) {
				notificationHandler.setActive(false);
				// Sent while bAutovueActivated is still true, because ProcessHTTPRequest would
				// drop the request once the flag is cleared at the end of this method. The null
				// element produces an empty params array.
				ProcessHTTPRequest("closeAutoVue", new string[1] { null });
			}

			// The viewer may already have exited after closeAutoVue; Kill is only needed if it is
			// still running, and throws if the viewer exits between the check and the call.
			if (JVueProcess.HasExited == false) 
			{
				try { JVueProcess.Kill(); }
				catch (InvalidOperationException) { }
				catch (System.ComponentModel.Win32Exception) { }
			}
			windowIDTarget.Items.Clear();
			windowIDTarget.Text = "";
			updateNotifications("Disconnected: Autovue terminated");
			bAutovueActivated = false;
		}

		public void closeWindow()
		{
			// Closes the current window, removes its ID from the list, and makes the last
			// remaining ID current; when no ID remains, the whole viewer is terminated.
			updateNotifications("closeWindow on "+currentWindowID);
			invokeAction("VueActionFileExit");

			// FindString matches by prefix, while Remove needs an exact item; Remove does nothing
			// if no exact match exists.
			int indexOf = windowIDTarget.FindString(currentWindowID);
			if (indexOf >= 0) {
				windowIDTarget.Items.Remove(currentWindowID);
			}

			if (windowIDTarget.Items.Count > 0) {
				currentWindowID = windowIDTarget.Items[windowIDTarget.Items.Count - 1].ToString();
				windowIDTarget.Text = currentWindowID;
			}
			else {
				terminate();
			}
		}

		public void setProperties(Dictionary<string,string> JVueProperties)
		{
			// Copies the entries into a new dictionary, so later changes to the caller's
			// dictionary do not reach the stored properties.
			properties = new Dictionary<string,string>();
			List<string> keyList = new List<string>(JVueProperties.Keys);
			int keysNum = keyList.Count;
			for ( int pos = 0; pos < keysNum; pos++ ) {

				string key = keyList[pos];
				properties[key] = JVueProperties[key];

			}

		}
		// Converts JSONRPC port from string property to integer //
		public Int32 getJSONRPCPort()
		{
			try 
			{
					Int32 port = Convert.ToInt32(JSONRPCPort);
					// IPEndPoint.MaxPort is 65535, so only ports from 1 to 65534 pass. For
					// example, "8888" returns 8888 and "70000" returns -1. Text that is not a
					// number throws in Convert.ToInt32 and also returns -1 from the catch below.
					if (port <= 0 || IPEndPoint.MaxPort <= port) {
						MessageBox.Show("Invalid JSONRPCPort: "+JSONRPCPort);
						return -1;
					}
					return port;
			}	
			catch(Exception)
			{ 
				MessageBox.Show("Invalid JSONRPCPort: "+JSONRPCPort);
				return -1;
			}
		}

		// Read Custom Properties // 
		// and Start the JVue Process // 
		public bool  InitAutovue(Autovue myParent)
		{
			bool result = false;
			parent = myParent;
			bAutovueActivated = false;
			printOptions = "{\"printer\":\"PrimoPDF\",\"pages\":{\"choice\":\"2\",\"from\":\"1\",\"to\":\"1\"},\"paper\":{\"choice\":\"1\",\"orientation\":\"0\"},\"margins\":{\"top\":\".25\",\"bottom\":\".21\",\"left\":\".25\",\"right\":\".25\"},\"units\":\"1\"}";

			// An empty value falls back to 8888; the port is then validated, and a bad value ends
			// startup before any process is launched.
			JSONRPCPort = properties["JSONRPC_PORT"];
			if (JSONRPCPort.Length == 0) {
				JSONRPCPort = "8888";
			}
			if (getJSONRPCPort() == -1) {
				return false;
			}
			Verbose = properties["VERBOSE"];
			if (Verbose.Length == 0) {
				Verbose = "DEBUG";
			}
			installDir = properties["INSTALLDIR"];
			// Adds a trailing backslash so the file names joined below resolve inside the folder;
			// for example, "C:\AV" becomes "C:\AV\".
			if (installDir.LastIndexOf('\\') != (installDir.Length-1)) {
				installDir = installDir+'\\';
			}
			bJavaConsole = properties["JAVACONSOLE"];
			if (bJavaConsole.Length == 0) {
				bJavaConsole = "FALSE";
			}
			autovuePropertiesFile = "autovue.properties";
			
			string JVueClassPath = "log4j.jar";
			JVueClassPath +=";httpclient.jar";
			JVueClassPath +=";poi.jar";
			JVueClassPath +=";jogl.jar";
			JVueClassPath +=";gluegen-rt.jar";
			JVueClassPath +=";jsonrpc4j.jar";
			JVueClassPath +=";jvue.jar";
			JVueClassPath +=";jvueserver.jar";
			
			// The runtime is found in a jre folder beside the install folder. JAVACONSOLE equal to
			// "TRUE" picks java.exe; any other value picks javaw.exe.
			string COMMAND = installDir+"..\\jre\\bin\\";
            if (bJavaConsole == "TRUE")
            {
                COMMAND += "java.exe";
            }
            else
            {
                COMMAND += "javaw.exe";
            }

			string  ARGUMENTS ="";
			ARGUMENTS +=" -Xmx256m -XX:MinHeapFreeRatio=10 -XX:MaxHeapFreeRatio=10 ";
			ARGUMENTS +=" -classpath " + JVueClassPath;
			ARGUMENTS +=" -Djava.security.policy=\""+installDir+"policy\"";
			ARGUMENTS +=" -Dlog4j.configuration=file:/\""+installDir+"log4j.xml\"";
			ARGUMENTS +=" com.cimmetry.jvue.JVueApp";
			// Passes the chosen port to the viewer, so testConnection and CNotificationHandler
			// must use the same JSONRPCPort value.
			ARGUMENTS +=" -param jvueserver=direct://"+autovuePropertiesFile;
			ARGUMENTS +=" -param LOADHIDDEN=true";
			ARGUMENTS +=" -param JSONRPC_PORT=" + JSONRPCPort;

			updateNotifications("Starting Autovue process");

			ProcessStartInfo newInfo = new ProcessStartInfo();
			newInfo.FileName = COMMAND.Replace('\\', Path.DirectorySeparatorChar);
			newInfo.Arguments = ARGUMENTS;
			newInfo.WorkingDirectory = installDir.Replace('\\', Path.DirectorySeparatorChar);

			updateNotifications(COMMAND + " " + ARGUMENTS);
			try 
			{
				JVueProcess = System.Diagnostics.Process.Start(newInfo);
				if (bJavaConsole != "TRUE") {
					// Waits up to 10 seconds for the started process to become idle. If the wait
					// throws, the catch below reports the error and returns false.
					JVueProcess.WaitForInputIdle(10000);
				}
				result = true; 
			}
			catch (Exception e) 
			{
				updateNotifications("Process.Start exception: "+ e.ToString()+"\n"+COMMAND+ARGUMENTS);
				return result;
			}
			// A process that exits during startup counts as a failed start, even when
			// Process.Start succeeded.
			if (JVueProcess.HasExited == true) 
			{
				updateNotifications("Could not start JVue: "+COMMAND+ARGUMENTS);
				return result;
			}

			if (result) {
				result = testConnection();
			}
			// Notifications start only after the flag is set, because EnableNotifications does
			// nothing while bAutovueActivated is false. The 5-second sleep blocks the calling
			// thread.
			if (result) {
				bAutovueActivated = true;
				updateNotifications("Wait 5 seconds for Autovue Primary Window to initialize...");
				Thread.Sleep(5000);
				EnableNotifications();
				currentWindowID = "null";
				windowIDTarget.Text = currentWindowID;
			}
			return result;
		}

		public void openWindow()
		{
			int indexOf = windowIDTarget.Items.IndexOf(currentWindowID);
			// A new random ID is made when the current ID is "null" or already in the list;
			// otherwise an ID typed into the box but not yet listed is reused as is and is not
			// added.
			if (!(indexOf <= -1 && currentWindowID != "null")) {
				Random newRandom = new Random();
				Int32 newID = newRandom.Next(0,10000);

				indexOf = windowIDTarget.FindString(newID.ToString());
				// FindString matches by prefix, so a candidate such as "12" is redrawn while
				// "1234" exists, which keeps every new ID from being a prefix of a listed one.
				while ( indexOf != -1) {
					newID = newRandom.Next(0,10000);
					indexOf = windowIDTarget.FindString(newID.ToString());
				}

				currentWindowID = newID.ToString();
				windowIDTarget.Text = currentWindowID;
				if (windowIDTarget.Items.IndexOf(currentWindowID) == -1)
					windowIDTarget.Items.Add(currentWindowID);
			}
			updateNotifications("openWindow on "+currentWindowID);

			// Sends setFile with an empty name and the new window ID as the target.
			setFile("");
		}

		//Start JSONRPC session with autovue pint to init //
		private bool testConnection ()
		{
			int maxConnectionTime = 10;
			bool connected = false;

			// Up to 10 attempts a second apart; a WebException means the port is not listening yet
			// and is retried, any other error stops at once.
			for (int connectAttempt = 0; connectAttempt < maxConnectionTime; connectAttempt++ ) { 
                // Uses the same envelope as ProcessHTTPRequest, but it is sent before
                // bAutovueActivated is set, which the guard in ProcessHTTPRequest would otherwise
                // block.
                string szRequest = "{\"jsonrpc\":\"2.0\", \"id\":0, \"method\":\"init\", \"params\": [null]}";
				try {
					updateNotifications((connectAttempt+1).ToString()+".http://localhost:"+JSONRPCPort + ": Testing connection");
					HttpWebRequest request = (HttpWebRequest) WebRequest.Create("http://localhost:"+JSONRPCPort);

					byte[] requestBuffer = System.Text.Encoding.ASCII.GetBytes(szRequest);

					request.ContentType = "application/json; encoding='utf-8'";
					request.ContentLength = requestBuffer.Length;
					request.Method = "POST";
					Stream wrStream = request.GetRequestStream();
					wrStream.Write(requestBuffer,0,requestBuffer.Length);
					wrStream.Close();

					using (HttpWebResponse resp = (HttpWebResponse) request.GetResponse()) {
						if (resp.StatusCode == HttpStatusCode.OK) {
							updateNotifications("http://localhost:"+JSONRPCPort+": Connected");
							connected = true;
							break;
						}
					}
				}
				catch (WebException) { Thread.Sleep(1000); }
				catch (Exception ex) {
					MessageBox.Show("ProcessHTTPRequest Exception: "+ex.Message+"\n"+szRequest);
					break;
				}
			}
			return(connected);
		}
		
		//Process Http Requests // 
		public string ProcessHTTPRequest(string method, string[] parameters)
		{
			string szResponse = null;
			if (!bAutovueActivated) {
				return szResponse;
			}

			// parameters[0] is inserted verbatim as the contents of the params array, so callers
			// pass a ready-made JSON fragment. For example, "\"VueActionFileExit\",\"4821\"" gives
			// params ["VueActionFileExit","4821"]. Only the first element is used.
			string szRequest = "{\"jsonrpc\":\"2.0\", \"id\":0, \"method\":\"" + method + "\", \"params\": [";
			if (parameters != null && parameters.Length > 0) {
				szRequest += parameters[0];
			}
			szRequest += "]}";
			try {
				HttpWebRequest request = (HttpWebRequest) WebRequest.Create("http://localhost:"+JSONRPCPort);

				byte[] requestBuffer = System.Text.Encoding.UTF8.GetBytes(szRequest);

				request.ContentType = "application/json; encoding='utf-8'";
				request.ContentLength = requestBuffer.Length;
				request.Method = "POST";
				Stream wrStream = request.GetRequestStream();
				wrStream.Write(requestBuffer,0,requestBuffer.Length);
				wrStream.Close();

				HttpWebResponse resp = (HttpWebResponse) request.GetResponse();
				if (resp.StatusCode == HttpStatusCode.OK) {
					Stream respStream = resp.GetResponseStream();
					szResponse = new StreamReader(respStream).ReadToEnd();
				}
				resp.Close();
			}
			catch (Exception ex) {
				updateNotifications("ProcessHTTPRequest Exception:" + ex.ToString()+": "+szRequest);
			}
			// Returns null when the viewer is not active, when the status is not OK, or when any
			// exception is caught; the reply text is returned unparsed.
			return szResponse;
		}

		// invokeAction // 
		public void invokeAction(string action)
		{	
			if (action.Length == 0) {
				return;
			}
			string[] parameters = new string[1] { "\"" + action + "\""};
			parameters[0] += ","+currentWindowIDString();
			// The exit action is sent by closeWindow, which reports it itself, so it is not
			// reported a second time here.
			if (action != "VueActionFileExit") updateNotifications("invokeAction: "+ action +" on window "+(currentWindowID == "null"? "Main Window":currentWindowID));
			ProcessHTTPRequest ("invokeAction", parameters);
		}
		
		// Parses JSON message containing event updates from getNextEvents //
		public class CVueEvent 
		{
			public CVueEvent(string eT, string e, string p, string f) 
			{
					eventType = eT;
					szEvent = e;
					parameter = p;
					frameID = f;
			}

			public string eventType;
			public string szEvent;
			public string parameter; 
			public string frameID;
		}

		private List<CVueEvent> getVueEvents (string szMessage)
		{
			// Expects a reply shaped like
			// {"result":[{"callback":"onEvent","frameID":...,"args":[name,{EventName,Type,Parameter}]}]}.
			// Entries whose callback is not onEvent are skipped.
			string callbackName = null;

			List<CVueEvent> events = new List<CVueEvent>();
				
			if (szMessage.Length != 0)
			{
				JavaScriptSerializer js = new JavaScriptSerializer();
				Dictionary<string, object> response = (Dictionary<string, object>)js.DeserializeObject(szMessage);

				if (response.ContainsKey("result")) 
				{
					object[] results = (object[])response["result"];
					if (results != null && results.Length > 0) 
					{
						int len = results.Length;
						for ( int evt = 0; evt < len; evt++ ) 
						{
							response = (Dictionary<string, object>) results[evt];

							callbackName = (string) response["callback"];

							if (callbackName == "onEvent") 
							{
								// The defaults "-1", "-1" and "" remain whenever args[1] lacks
								// Type or Parameter; EventName, when present, replaces the name
								// taken from args[0].
								CVueEvent newEvent = new CVueEvent("-1","-1","",null);

								object[] args = (object[])response["args"];

								// A null frameID means the event came from the main window;
								// updateEvent and onEvent depend on that.
								newEvent.frameID = (string) response["frameID"];
								newEvent.szEvent = args[0].ToString();

								response = (Dictionary<string, object>) args[1];

								if (response.ContainsKey("EventName")) 
								{
									newEvent.szEvent = response["EventName"].ToString();
								}
								if (response.ContainsKey("Type")) 
								{
									newEvent.eventType = response["Type"].ToString();
								}
								if (response.ContainsKey("Parameter") && response["Parameter"] != null) 
								{
									newEvent.parameter = response["Parameter"].ToString();
								}
								events.Add(newEvent);
							}
						}
					}
				}
			}
			return events;
		}
		// Verify if autovue Activated //
		public bool isAutovueActivated()
		{
			return bAutovueActivated;
		}

		// Enable Notifications  // 
		public void EnableNotifications()
		{
			if (bAutovueActivated) {
				if (notificationHandler == null) {
					// The handler is created once and reused, and each call to start spawns a new
					// thread that issues the first getNextEvents request.
					notificationHandler = new CNotificationHandler(this,JSONRPCPort);
				}
				notificationHandler.setActive(true);
				notificationHandler.start();
			}

		}		

		// Disable Notifications  // 
		public void DisableNotifications()
		{
			if (notificationHandler != null) {
				// The handler's current request stays outstanding; FinishWebRequest sees the
				// inactive flag when it completes and does not send another request.
				notificationHandler.setActive(false);
				notificationHandler = null;
			}
		}

		// Update EventListener //

		public void updateEventListeners(Int32 newEventTypesFlag)
		{
			eventTypesFlag = newEventTypesFlag;
		}

		// RegisterEventListener // 
		public void RegisterEventListener(string eventListener)
		{
			string[] parameters = new string[1];
			if (eventListener != null)
			{
				// The flag is sent as a quoted string, for example "onEvent","3"; a null listener
				// sends null for both values.
				parameters[0] = "\"" + eventListener + "\",\"" + eventTypesFlag.ToString() + "\"";
			}
			else
			{
				parameters[0] = "null,null";
			}
			ProcessHTTPRequest ("setEventListener", parameters);
		} 

		private string padDirectorySeparators( string szPath)
		{
			string szPaddedPath = "";
			if (szPath.Length > 0)
			{
				for (int i=0;i<szPath.Length;i++)
				{
					// Only backslashes are doubled so the path can sit inside a JSON string; for
					// example, C:\a\b.dwg becomes C:\\a\\b.dwg.
					if (szPath[i] == '\\')
						szPaddedPath += "\\\\";
					else
						szPaddedPath += szPath[i];
				}
			}
			return szPaddedPath;
		}
		public string currentWindowIDString()
		{
			if (currentWindowID == "null") {
				return "null";
			}
			return "\"" +currentWindowID + "\"";
		}

		// Set File //
		public void setFile(string FileName)
		{
			// The opening quote is always written, so an empty name gives params ["", windowID].
			string[] parameters = new string[1] {"\""};
			if (FileName.Length > 0) {
				parameters[0] += padDirectorySeparators(FileName);
			}
			
			parameters[0] += "\"," + currentWindowIDString();
			ProcessHTTPRequest ("setFile", parameters);
		}

		public void openMarkup(string Markup)
		{
			if (Markup.Length > 0) {
				string[] parameters = new string[1] {"\"" + padDirectorySeparators(Markup) + "\""};
				parameters[0] += ","+currentWindowIDString();
				ProcessHTTPRequest ("openMarkup", parameters);
			}
		}
		
		// StripNonJson // 
		private string StripNonJson(string s)
		{
			string temp = "";
			bool bInQuote = false;
			for (int i = 0; i < s.Length; i++) {
				// Every double quote toggles the state, so whitespace is kept only between quote
				// pairs; for example, { "a" : "b c" } becomes {"a":"b c"}.
				if (s[i] == '\"') {
					bInQuote = !bInQuote;
				}
				if (!Char.IsWhiteSpace(s[i]) || bInQuote) {
					temp = temp + s[i];
				}
			}
			return temp;
		}

		// printFile // 
		public void printFile(string newPrintOptions)
		{
			printOptions = newPrintOptions;
			// Text from "DefaultPrintSettings" onward is split off. Substring(0,index-1) also
			// drops the one separator character before it, so "{...};DefaultPrintSettings=TRUE"
			// leaves "{...}" and the setting "TRUE".
			Int32 index = printOptions.IndexOf("DefaultPrintSettings");
			String szDefaultPrintSettings;
			if (index != -1) { 
				szDefaultPrintSettings = printOptions.Substring(index);

				printOptions = printOptions.Substring(0,index-1);
				bDefaultPrintSettings = szDefaultPrintSettings.Substring(szDefaultPrintSettings.IndexOf("=")+1);
			}
			else {

				bDefaultPrintSettings = "FALSE";
			}
			
			string ProcessPrintOptions = StripNonJson(printOptions);
			
			if (bDefaultPrintSettings.ToUpper() == "TRUE") 
			{
				ProcessPrintOptions +=",\"true\"";
			}
			else {
				ProcessPrintOptions +=",\"false\"";
			}

			// The final params are the options object, "true" or "false", and the window ID, in
			// that order.
			string[] parameters = new string[1] { ProcessPrintOptions };

			parameters[0] += ","+currentWindowIDString();

			updateNotifications("PrintOptions = "+parameters[0]);
			ProcessHTTPRequest ("printFile", parameters);
		}

		// Close Document //
		public void closeDocument()
		{
			string[] parameters = new string[1] { null };
			// Appending to the null element yields just the window ID, so the params hold only
			// that ID.
			parameters[0] += currentWindowIDString();

			ProcessHTTPRequest ("closeDocument", parameters);
		}

		// setWindowIDTarget //

		public void setWindowIDTarget(System.Windows.Forms.ComboBox pWindowIDTarget)
		{
			// A null argument is ignored, and the previously set combo box stays in use.
			if (pWindowIDTarget != null ) {
				windowIDTarget = pWindowIDTarget;
			}
		}

		// updateCurrentWindowID //
		// It changes the target to the given windowID //
		public void updateCurrentWindowID(string windowID)
		{
			currentWindowID = windowID;
			updateNotifications("currentWindowID: "+currentWindowID);
		}

		// updateEvent //
		public void updateEvent(string eventHandler, CVueEvent VueEvent)
		{
			string szEvent = "";
			szEvent += eventHandler + "(";
			if (VueEvent.frameID == null) {
				szEvent +="Main Window";
			}
			else {
				szEvent += VueEvent.frameID;
			}
			szEvent += "): "+VueEvent.szEvent;
			if (VueEvent.parameter != null && VueEvent.parameter != "") 
				szEvent += "," + VueEvent.parameter;

			updateNotifications(szEvent);
		}

		// onFileEvent // 
		public void  onFileEvent (CVueEvent VueEvent)
		{
			if ((eventTypesFlag & 1) == 1)
			{
				updateEvent("onFileEvent",VueEvent);
			}
		} 

		// onMarkupEvent // 
		public void onMarkupEvent  (CVueEvent VueEvent)
		{
			if ((eventTypesFlag & 2) == 2)
			{
				updateEvent("onMarkupEvent",VueEvent);
			}
		}
		

		// On Event // 
		public void onEvent   (CVueEvent VueEvent)
		{
			// Every event except ONACTIVEVIEW from the main window retargets later commands. An
			// event with frameID "77" makes "77" current, and any other main-window event resets
			// the target to "null".
			if (VueEvent.frameID != null || VueEvent.szEvent != "ONACTIVEVIEW") 
			{
				currentWindowID = VueEvent.frameID ?? "null";
				parent.updateWindowID(currentWindowID);
			}
			// Only the two Type strings shown here are dispatched; events with any other type
			// still update the current window but are not reported.
			if (VueEvent.eventType=="File Event") {
				onFileEvent(VueEvent);
			}
			else if (VueEvent.eventType=="Markup Event") {
				onMarkupEvent(VueEvent);
			}
		} 
		
		// 	updateNotificaitons //
		private void updateNotifications(string szMessage)
		{
			if (parent != null) {
				parent.updateNotifications(szMessage);
			}
		}

		// Creates thread in charge of processing Notifications //
		// Keeps asking autovue for next events having its own http connection//
		public class CNotificationHandler {

			/// <summary>
			/// Polls the viewer in a loop in which each completed getNextEvents response starts the
			/// next request, so at most one request is outstanding and the request field is shared
			/// between the start and finish steps.
			/// </summary>
			private delegate void updateEventCallback(string szMessage);
			private delegate void updateNotificationsCallback(string szMessage);
			private delegate void updateWindowIDCallback(string szMessage);

			public CNotificationHandler(CJVueAppLib myParent, string myJSONRPCPort)
			{
				jsonRPCPort = myJSONRPCPort;
				parent = myParent;
				bActive = false;
			}
			
			public bool isActive ()
			{
				return bActive;
			}

			public void setActive (bool myActive)
			{
				bActive = myActive;
			}
			private void StartWebRequest ()
			{
				szRequest = "{\"jsonrpc\":\"2.0\", \"id\":0, \"method\":\"getNextEvents\",\"params\":[]}";
				request = (HttpWebRequest)WebRequest.Create("http://localhost:"+jsonRPCPort);
				byte[] requestBuffer = System.Text.Encoding.ASCII.GetBytes(szRequest);
				request.ContentType = "application/json; encoding='utf-8'";
				request.ContentLength = requestBuffer.Length;
				request.Method = "POST";
				Stream wrStream = request.GetRequestStream();
				wrStream.Write(requestBuffer,0,requestBuffer.Length);
				wrStream.Close();
				
				// The response arrives on a callback thread, so the thread from start ends once
				// this call returns, and later polls run from FinishWebRequest.
				request.BeginGetResponse(new AsyncCallback(FinishWebRequest), null);

			}

			private void FinishWebRequest(IAsyncResult result)
			{
				try
				{
					HttpWebResponse resp = (HttpWebResponse) request.EndGetResponse(result);
					Stream respStream = resp.GetResponseStream();
					StreamReader sr = new StreamReader(respStream,System.Text.Encoding.UTF8);
					string szResponse = sr.ReadToEnd();
					sr.Close();

					resp.Close();

					List<CVueEvent> events = parent.getVueEvents(szResponse);
					for (int evt = 0; evt < events.Count; evt++ ) {
						parent.onEvent(events[evt]);
					}
				}
				catch (WebException webEx)
				{
					// A receive failure is taken to mean the viewer is gone and stops the loop;
					// other web errors leave bActive set, so polling continues.
					if (webEx.Status == WebExceptionStatus.ReceiveFailure) {
						bActive = false;
						// Clears the outer class's flag, so the form treats the viewer as gone.
						parent.bAutovueActivated = false;
					}
				}
				// Issues the next poll only while active, which is how setActive(false) from
				// terminate or DisableNotifications ends the loop.
				if (bActive) {
					try {
						StartWebRequest ();
					}
					catch (Exception ex) {
						parent.updateNotifications("ProcessHTTPRequest Exception:" + ex.ToString()+"\n"+szRequest);
					}
				}
			}
			
			public void start()
			{
				// childRef is a new local on each call, so every call to start while active spawns
				// a new thread.
				ThreadStart childRef = null;
				if (bActive) {
					if ( childRef == null)
						childRef = new ThreadStart(delegate {
							   try {
									StartWebRequest ();
								}
								catch (Exception ex) {
									parent.updateNotifications("ProcessHTTPRequest Exception:" + ex.ToString()+"\n"+szRequest);
								}
				        });
	         
					Thread childThread = new Thread(childRef);
					childThread.Start();
				}
			}
			private CJVueAppLib parent;          // The parent of this service
			private bool bActive;

			HttpWebRequest request;
			private string szRequest;
			private string jsonRPCPort;
		} // End of CNotificationHandler class

}

}
