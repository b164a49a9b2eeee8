// Stand-in for the Autovue desktop viewer, the host program that CJVueAppLib starts and drives.
// The real viewer can't be had here; this plain replacement lets the program's own code run. It
// reads "-param JSONRPC_PORT=<port>" from its arguments, serves JSON-RPC 2.0 over HTTP POST on
// http://localhost:<port>/, keeps each window's document, queues the file and markup events that
// getNextEvents hands out, and writes one line to standard output for each call it handles.
// It renders and prints nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Web.Script.Serialization;

namespace AutovueViewer
{
    static class Viewer
    {
        const string MainWindow = "Main Window";
        static readonly object sync = new object();
        // window ID (MainWindow for a null ID) -> the file loaded in it, "" when empty
        static readonly Dictionary<string, string> windows = new Dictionary<string, string>();
        static readonly List<object> events = new List<object>();
        static string listener = null;
        static int listenerFlags = 0;

        static void Main(string[] args)
        {
            string port = null;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "-param" && args[i + 1].StartsWith("JSONRPC_PORT="))
                    port = args[i + 1].Substring("JSONRPC_PORT=".Length);
            }
            HttpListener http = new HttpListener();
            http.Prefixes.Add("http://localhost:" + port + "/");
            http.Start();
            Report("listening on http://localhost:" + port + "/");
            while (true)
            {
                HttpListenerContext context = http.GetContext();
                // getNextEvents waits, so every call gets its own thread.
                new Thread(() => Serve(context)).Start();
            }
        }

        static void Serve(HttpListenerContext context)
        {
            JavaScriptSerializer js = new JavaScriptSerializer();
            Dictionary<string, object> call;
            using (StreamReader reader = new StreamReader(context.Request.InputStream))
                call = (Dictionary<string, object>)js.DeserializeObject(reader.ReadToEnd());
            string method = (string)call["method"];
            object[] parameters = call.ContainsKey("params") ? (object[])call["params"] : new object[0];

            Dictionary<string, object> answer = new Dictionary<string, object>();
            answer["jsonrpc"] = "2.0";
            answer["id"] = call.ContainsKey("id") ? call["id"] : null;
            try
            {
                answer["result"] = Handle(method, parameters);
            }
            catch (Exception e)
            {
                Report(method + " failed: " + e.Message);
                answer["error"] = new Dictionary<string, object> { { "code", -32603 }, { "message", e.Message } };
            }
            byte[] body = Encoding.UTF8.GetBytes(js.Serialize(answer));
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = body.Length;
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
            if (method == "closeAutoVue")
            {
                Report("exiting");
                Environment.Exit(0);
            }
        }

        static object Handle(string method, object[] p)
        {
            switch (method)
            {
                case "init":
                    Report("init: ready");
                    return null;
                case "setFile":
                    {
                        string file = (string)p[0];
                        string window = (string)p[1];
                        lock (sync)
                        {
                            windows[Key(window)] = file;
                            if (file.Length == 0)
                            {
                                Report("setFile: opened an empty window " + Key(window));
                            }
                            else
                            {
                                Report("setFile: loaded " + file + " into window " + Key(window));
                                Queue(1, "ONFILELOADED", "File Event", file, window);
                            }
                        }
                        return null;
                    }
                case "openMarkup":
                    lock (sync)
                    {
                        Report("openMarkup: opened " + p[0] + " in window " + Key((string)p[1]));
                        Queue(2, "ONMARKUPOPENED", "Markup Event", (string)p[0], (string)p[1]);
                    }
                    return null;
                case "printFile":
                    lock (sync)
                    {
                        Report("printFile: printed " + Document((string)p[2]) + " of window " + Key((string)p[2])
                            + " with options " + new JavaScriptSerializer().Serialize(p[0])
                            + ", default print settings " + p[1]);
                    }
                    return null;
                case "invokeAction":
                    lock (sync)
                    {
                        if ((string)p[0] == "VueActionFileExit")
                        {
                            windows.Remove(Key((string)p[1]));
                            Report("invokeAction: VueActionFileExit closed window " + Key((string)p[1]));
                        }
                        else
                        {
                            Report("invokeAction: invoked " + p[0] + " on window " + Key((string)p[1]));
                        }
                    }
                    return null;
                case "closeDocument":
                    lock (sync)
                    {
                        string file = Document((string)p[0]);
                        windows[Key((string)p[0])] = "";
                        Report("closeDocument: closed " + file + " in window " + Key((string)p[0]));
                        Queue(1, "ONDOCUMENTCLOSED", "File Event", file, (string)p[0]);
                    }
                    return null;
                case "setEventListener":
                    lock (sync)
                    {
                        listener = (string)p[0];
                        listenerFlags = p[1] == null ? 0 : Convert.ToInt32(p[1]);
                        Report("setEventListener: " + (listener ?? "removed") + ", flags " + listenerFlags);
                    }
                    return null;
                case "getNextEvents":
                    lock (sync)
                    {
                        if (events.Count == 0)
                            Monitor.Wait(sync, 3000);
                        object[] next = events.ToArray();
                        events.Clear();
                        if (next.Length > 0)
                            Report("getNextEvents: handed out " + next.Length + " event(s)");
                        return next;
                    }
                case "closeAutoVue":
                    Report("closeAutoVue: closing");
                    return null;
                default:
                    throw new InvalidOperationException("unknown method " + method);
            }
        }

        static string Key(string window)
        {
            return window ?? MainWindow;
        }

        static string Document(string window)
        {
            string file;
            return windows.TryGetValue(Key(window), out file) && file.Length > 0 ? file : "no document";
        }

        // Called with sync held: queues an event when the listener has asked for its type.
        static void Queue(int flag, string name, string type, string parameter, string window)
        {
            if (listener == null || (listenerFlags & flag) == 0)
                return;
            Dictionary<string, object> details = new Dictionary<string, object>
            {
                { "EventName", name }, { "Type", type }, { "Parameter", parameter }
            };
            events.Add(new Dictionary<string, object>
            {
                { "callback", listener }, { "frameID", window }, { "args", new object[] { name, details } }
            });
            Monitor.PulseAll(sync);
        }

        static void Report(string line)
        {
            Console.WriteLine("[viewer] " + line);
            Console.Out.Flush();
        }
    }
}
