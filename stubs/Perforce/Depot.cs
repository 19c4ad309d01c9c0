// Stands in for a Perforce server: the depot is kept in a folder on this machine, which the P4PORT
// setting names. P4COM, P4API (beside this file) and the p4 command line (p4/) run their commands
// here; what a command gives comes from what earlier commands stored.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace Perforce
{
    public class P4Exception : Exception
    {
        public P4Exception(string message) : base(message) { }
    }

    /// <summary>What one command gave: tagged records, plain messages, warnings, and the form of a "-o".</summary>
    public class Result
    {
        public List<Dictionary<string, string>> Records = new List<Dictionary<string, string>>();
        public List<string> Messages = new List<string>();
        public List<string> Warnings = new List<string>();
        public Dictionary<string, string> Form;

        /// <summary>Records as "name value" lines, then messages, warnings and the form's text.</summary>
        public string[] Lines()
        {
            List<string> lines = new List<string>();
            foreach (Dictionary<string, string> record in Records)
                foreach (KeyValuePair<string, string> field in record)
                    lines.Add(field.Value.Length == 0 ? field.Key : field.Key + " " + field.Value);
            lines.AddRange(Messages);
            lines.AddRange(Warnings);
            if (Form != null)
                lines.AddRange(FormText.Format(Form).TrimEnd('\n').Split('\n'));
            return lines.ToArray();
        }
    }

    /// <summary>Spec forms as text: "Name:\tvalue" on one line, or "Name:" followed by tab-indented lines.</summary>
    public static class FormText
    {
        public static string Format(Dictionary<string, string> form)
        {
            StringBuilder text = new StringBuilder();
            foreach (KeyValuePair<string, string> field in form)
            {
                if (field.Value.Contains("\n"))
                    text.Append(field.Key + ":\n\t" + field.Value.TrimEnd('\n').Replace("\n", "\n\t") + "\n\n");
                else
                    text.Append(field.Key + ":\t" + field.Value + "\n\n");
            }
            return text.ToString();
        }

        public static Dictionary<string, string> Parse(string text)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            string name = null;
            foreach (string raw in text.Replace("\r", "").Split('\n'))
            {
                if (raw.StartsWith("#"))
                    continue;
                if (raw.StartsWith("\t") && name != null)
                    form[name] = form[name].Length == 0 ? raw.Substring(1) : form[name] + "\n" + raw.Substring(1);
                else if (raw.Contains(":") && !raw.StartsWith(" "))
                {
                    name = raw.Substring(0, raw.IndexOf(':'));
                    form[name] = raw.Substring(name.Length + 1).Trim();
                }
            }
            return form;
        }
    }

    public class Head
    {
        public int Rev;
        public string Action;
        public int Change;
    }

    public class Open
    {
        public string Client;
        public string Path;
        public string Action;
        public int Change;
        public int BaseRev;
    }

    public class Change
    {
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
        public List<string> Files = new List<string>();
    }

    public class Label
    {
        public Dictionary<string, string> Fields = new Dictionary<string, string>();
        public Dictionary<string, int> Tags = new Dictionary<string, int>();
    }

    /// <summary>Everything the depot holds beside the file revisions; saved as depot.xml in the depot folder.</summary>
    public class State
    {
        public Dictionary<string, int> Counters = new Dictionary<string, int>();
        public Dictionary<string, Head> Files = new Dictionary<string, Head>();
        public List<Open> Opened = new List<Open>();
        public Dictionary<int, Change> Changes = new Dictionary<int, Change>();
        public Dictionary<string, Label> Labels = new Dictionary<string, Label>();
        public Dictionary<string, Dictionary<string, string>> Clients = new Dictionary<string, Dictionary<string, string>>();
    }

    /// <summary>
    /// One connection to the depot folder. Each command locks the folder, reads the state, and saves it
    /// only when the command ends without an error. Depot paths map to the client's Root: //a/b is Root/a/b.
    /// </summary>
    public class Depot
    {
        private const string DateFormat = "yyyy/MM/dd HH:mm:ss";
        private readonly string m_folder;
        private readonly string m_user;
        private readonly string m_client;
        private State m_state;
        private Result m_result;

        public Depot(string port, string user, string client)
        {
            if (string.IsNullOrEmpty(port) || !Directory.Exists(port))
                throw new P4Exception("Connect to server failed; check $P4PORT: '" + port + "' is no depot folder on this machine.");
            m_folder = Path.GetFullPath(port);
            m_user = user;
            m_client = client;
        }

        /// <summary>An environment setting, or the fallback when it is not set.</summary>
        public static string Setting(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable(name);
            return string.IsNullOrEmpty(value) ? fallback : value;
        }

        public Result Run(string command, string[] args, Dictionary<string, string> form)
        {
            using (FileStream lockFile = Lock())
            {
                string statePath = Path.Combine(m_folder, "depot.xml");
                DataContractSerializer serializer = new DataContractSerializer(typeof(State));
                m_state = new State();
                if (File.Exists(statePath))
                    using (FileStream stream = File.OpenRead(statePath))
                        m_state = (State)serializer.ReadObject(stream);
                m_result = new Result();
                List<string> a = new List<string>(args);
                // Any command name outside this switch throws P4Exception. A real Perforce server
                // accepts many more commands, so this stub rejects some that the server would run.
                switch (command)
                {
                    case "add":
                    case "edit":
                    case "delete": OpenFiles(command, a); break;
                    case "fstat": Fstat(a); break;
                    case "changes": Changes(a); break;
                    case "change": ChangeSpec(a, form); break;
                    case "submit": Submit(a); break;
                    case "resolve": Resolve(a); break;
                    case "counter": Counter(a); break;
                    case "label": LabelSpec(a, form); break;
                    case "tag": Tag(a); break;
                    case "client": ClientSpec(a, form); break;
                    case "help": Help(a); break;
                    default: throw new P4Exception("Unknown command '" + command + "'.");
                }
                using (FileStream stream = File.Create(statePath))
                    serializer.WriteObject(stream, m_state);
                return m_result;
            }
        }

        private FileStream Lock()
        {
            for (int tries = 0; ; tries++)
            {
                try
                {
                    // CreateNew fails while another process holds the lock (Mono does not enforce FileShare across processes).
                    return new FileStream(Path.Combine(m_folder, "depot.lock"), FileMode.CreateNew, FileAccess.ReadWrite, FileShare.None, 1, FileOptions.DeleteOnClose);
                }
                catch (IOException)
                {
                    if (tries == 200)
                        throw;
                    Thread.Sleep(50);
                }
            }
        }

        private static bool Flag(List<string> args, string flag)
        {
            return args.Remove(flag);
        }

        private static string Option(List<string> args, string flag)
        {
            int index = args.IndexOf(flag);
            if (index < 0 || index + 1 >= args.Count)
                return null;
            string value = args[index + 1];
            args.RemoveRange(index, 2);
            return value;
        }

        private string Root()
        {
            Dictionary<string, string> client;
            if (!m_state.Clients.TryGetValue(m_client, out client))
                throw new P4Exception("Client '" + m_client + "' unknown - use 'client' command to create it.");
            return Path.GetFullPath(client["Root"]).TrimEnd('/');
        }

        /// <summary>
        /// Paths map straight under the client's Root, and the client's View field is never read.
        /// Perforce maps depot and workspace paths through the View lines of the client spec, so a
        /// view that renames or leaves out folders has no effect in this stub.
        /// </summary>
        private string ToDepot(string file)
        {
            if (file.StartsWith("//"))
                return file;
            string root = Root();
            string full = Path.GetFullPath(file);
            if (!full.StartsWith(root + "/"))
                throw new P4Exception(file + " - is not under client's root '" + root + "'.");
            return "//" + full.Substring(root.Length + 1);
        }

        private string ToLocal(string path)
        {
            return Path.Combine(Root(), path.Substring(2));
        }

        private string Stored(string path, int rev)
        {
            return Path.Combine(m_folder, "depot", path.Substring(2)) + "#" + rev;
        }

        /// <summary>"..." matches any run of characters, "*" any within one folder name.</summary>
        private static Regex Pattern(string path)
        {
            return new Regex("^" + Regex.Escape(path).Replace(@"\.\.\.", ".*").Replace(@"\*", "[^/]*") + "$");
        }

        private Head HeadOf(string path)
        {
            Head head;
            m_state.Files.TryGetValue(path, out head);
            return head;
        }

        private IEnumerable<Open> MyOpened()
        {
            return m_state.Opened.Where(o => o.Client == m_client);
        }

        private void OpenFiles(string action, List<string> files)
        {
            foreach (string file in files)
            {
                string path = ToDepot(file);
                Head head = HeadOf(path);
                bool live = head != null && head.Action != "delete";
                Open open = MyOpened().FirstOrDefault(o => o.Path == path);
                if (open != null)
                    m_result.Warnings.Add(path + " - currently opened for " + open.Action);
                else if (action == "add" && live)
                    m_result.Warnings.Add(path + " - can't add existing file");
                else if (action == "add" && !File.Exists(ToLocal(path)))
                    m_result.Warnings.Add(file + " - no such file(s).");
                else if (action != "add" && !live)
                    m_result.Warnings.Add(file + " - file(s) not on client.");
                else
                {
                    // Opening a file for edit here leaves the workspace file's attributes as they
                    // are. Perforce, under the default noallwrite client option, makes a file
                    // writable when it is opened for edit.
                    m_state.Opened.Add(new Open { Client = m_client, Path = path, Action = action, BaseRev = head == null ? 0 : head.Rev });
                    m_result.Messages.Add(path + "#" + (action == "add" ? 1 : head.Rev) + " - opened for " + action);
                    if (action == "delete" && File.Exists(ToLocal(path)))
                    {
                        File.SetAttributes(ToLocal(path), FileAttributes.Normal);
                        File.Delete(ToLocal(path));
                    }
                }
            }
        }

        private void Fstat(List<string> files)
        {
            foreach (string file in files)
            {
                Regex pattern = Pattern(ToDepot(file));
                List<string> paths = m_state.Files.Keys.Concat(MyOpened().Select(o => o.Path))
                    .Where(p => pattern.IsMatch(p)).Distinct().OrderBy(p => p, StringComparer.Ordinal).ToList();
                if (paths.Count == 0)
                    m_result.Warnings.Add(file + " - no such file(s).");
                foreach (string path in paths)
                {
                    // These are the only fields an fstat record gets in this stub. Perforce's
                    // fstat also reports fields such as haveRev, headType and headTime, and code
                    // that reads them finds no such key here.
                    Dictionary<string, string> record = new Dictionary<string, string>();
                    record["depotFile"] = path;
                    record["clientFile"] = ToLocal(path);
                    record["isMapped"] = "";
                    Head head = HeadOf(path);
                    if (head != null)
                    {
                        record["headAction"] = head.Action;
                        record["headRev"] = head.Rev.ToString();
                        record["headChange"] = head.Change.ToString();
                    }
                    Open open = MyOpened().FirstOrDefault(o => o.Path == path);
                    if (open != null)
                    {
                        record["action"] = open.Action;
                        record["change"] = open.Change == 0 ? "default" : open.Change.ToString();
                    }
                    m_result.Records.Add(record);
                }
            }
        }

        /// <summary>Changes newest first; with a file spec (path@from,@to or path@to) only submitted ones that touch it.</summary>
        private void Changes(List<string> args)
        {
            string max = Option(args, "-m");
            string status = Option(args, "-s");
            Regex pattern = null;
            int from = 0, to = int.MaxValue;
            if (args.Count > 0)
            {
                string[] parts = args[0].Split('@');
                pattern = Pattern(ToDepot(parts[0]));
                if (parts.Length == 3)
                    from = int.Parse(parts[1].TrimEnd(','));
                if (parts.Length > 1)
                    to = int.Parse(parts[parts.Length - 1]);
            }
            foreach (KeyValuePair<int, Change> change in m_state.Changes.OrderByDescending(c => c.Key))
            {
                Dictionary<string, string> fields = change.Value.Fields;
                if (status != null && fields["Status"] != status)
                    continue;
                if (pattern != null && (change.Key < from || change.Key > to || !change.Value.Files.Any(f => pattern.IsMatch(f.Split('#')[0]))))
                    continue;
                if (max != null && m_result.Records.Count == int.Parse(max))
                    break;
                Dictionary<string, string> record = new Dictionary<string, string>();
                record["change"] = change.Key.ToString();
                DateTime date = DateTime.ParseExact(fields["Date"], DateFormat, CultureInfo.InvariantCulture);
                record["time"] = ((long)(date - new DateTime(1970, 1, 1)).TotalSeconds).ToString();
                record["user"] = fields["User"];
                record["client"] = fields["Client"];
                record["status"] = fields["Status"];
                record["desc"] = fields["Description"].Split('\n')[0];
                m_result.Records.Add(record);
            }
        }

        private string Now()
        {
            return DateTime.Now.ToString(DateFormat, CultureInfo.InvariantCulture);
        }

        private Change Pending(string number)
        {
            Change change;
            if (!m_state.Changes.TryGetValue(int.Parse(number), out change) || change.Fields["Status"] != "pending")
                throw new P4Exception("Change " + number + " is no pending change.");
            return change;
        }

        private Change NewChange(string description)
        {
            int number = Counter("change") + 1;
            m_state.Counters["change"] = number;
            Change change = new Change();
            change.Fields["Change"] = number.ToString();
            change.Fields["Date"] = Now();
            change.Fields["Client"] = m_client;
            change.Fields["User"] = m_user;
            change.Fields["Status"] = "pending";
            change.Fields["Description"] = description;
            m_state.Changes[number] = change;
            return change;
        }

        private void ChangeSpec(List<string> args, Dictionary<string, string> form)
        {
            if (Flag(args, "-o"))
            {
                Dictionary<string, string> output;
                int number = args.Count > 0 ? int.Parse(args[0]) : 0;
                if (number > 0 && m_state.Changes.ContainsKey(number))
                    output = new Dictionary<string, string>(m_state.Changes[number].Fields);
                else if (number > 0)
                    throw new P4Exception("Change " + number + " unknown.");
                else
                    output = new Dictionary<string, string> {
                        { "Change", "new" }, { "Date", Now() }, { "Client", m_client }, { "User", m_user },
                        { "Status", "new" }, { "Description", "<enter description here>" } };
                List<string> files = number > 0 && output["Status"] == "submitted" ? m_state.Changes[number].Files
                    : MyOpened().Where(o => o.Change == number).Select(o => o.Path + "\t# " + o.Action).ToList();
                output["Files"] = string.Join("\n", files);
                m_result.Form = output;
                return;
            }
            if (!Flag(args, "-i") || form == null)
                throw new P4Exception("change takes -o or -i with a form.");
            string given = form.ContainsKey("Change") ? form["Change"] : "new";
            Change change = given == "new" ? NewChange("") : Pending(given);
            int changeNumber = int.Parse(change.Fields["Change"]);
            foreach (KeyValuePair<string, string> field in form)
                if (field.Key != "Change" && field.Key != "Status" && field.Key != "Files")
                    change.Fields[field.Key] = field.Value;
            foreach (Open open in MyOpened().Where(o => o.Change == changeNumber))
                open.Change = 0;
            string listed = form.ContainsKey("Files") ? form["Files"] : "";
            foreach (string line in listed.Split('\n').Where(l => l.Trim().Length > 0))
            {
                string path = ToDepot(line.Split('#')[0].Trim());
                Open open = MyOpened().FirstOrDefault(o => o.Path == path);
                if (open == null)
                    throw new P4Exception(path + " - file(s) not opened on this client.");
                open.Change = changeNumber;
            }
            m_result.Messages.Add("Change " + changeNumber + (given == "new" ? " created." : " updated."));
        }

        private void Submit(List<string> args)
        {
            bool reopen = Flag(args, "-r");
            string number = Option(args, "-c");
            string description = Option(args, "-d");
            Change change;
            // Submitting with neither -c nor -d throws in this stub. The p4 command line would
            // instead open the change form in an editor.
            if (number != null)
                change = Pending(number);
            else if (description != null)
            {
                change = NewChange(description);
                foreach (Open open in MyOpened().Where(o => o.Change == 0))
                    open.Change = int.Parse(change.Fields["Change"]);
            }
            else
                throw new P4Exception("submit takes -c <change> or -d <description>.");
            int changeNumber = int.Parse(change.Fields["Change"]);
            List<Open> files = MyOpened().Where(o => o.Change == changeNumber).ToList();
            if (files.Count == 0)
                throw new P4Exception("No files to submit.");
            foreach (Open open in files)
            {
                Head head = HeadOf(open.Path);
                if ((head == null ? 0 : head.Rev) != open.BaseRev)
                    throw new P4Exception(open.Path + " - must resolve #" + head.Rev + " before submitting.");
                if (open.Action != "delete" && !File.Exists(ToLocal(open.Path)))
                    throw new P4Exception(ToLocal(open.Path) + " - no such file to submit.");
            }
            m_result.Messages.Add("Submitting change " + changeNumber + ".");
            foreach (Open open in files)
            {
                int rev = open.BaseRev + 1;
                m_state.Files[open.Path] = new Head { Rev = rev, Action = open.Action, Change = changeNumber };
                if (open.Action != "delete")
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Stored(open.Path, rev)));
                    File.Copy(ToLocal(open.Path), Stored(open.Path, rev));
                }
                change.Files.Add(open.Path + "#" + rev);
                m_result.Messages.Add(open.Action + " " + open.Path + "#" + rev);
                m_state.Opened.Remove(open);
                if (reopen && open.Action != "delete")
                    m_state.Opened.Add(new Open { Client = m_client, Path = open.Path, Action = "edit", BaseRev = rev });
            }
            change.Fields["Status"] = "submitted";
            change.Fields["Date"] = Now();
            m_result.Messages.Add("Change " + changeNumber + " submitted.");
        }

        /// <summary>Opened files whose head moved past the revision they were opened at; -ay keeps the workspace file.</summary>
        private void Resolve(List<string> args)
        {
            // This stub accepts only -ay. Perforce also resolves interactively and with other
            // modes such as -am, -at and -af.
            if (!Flag(args, "-ay"))
                throw new P4Exception("This stand-in resolves with -ay (accept yours) only.");
            List<Regex> patterns = args.Select(f => Pattern(ToDepot(f))).ToList();
            int resolved = 0;
            foreach (Open open in MyOpened())
            {
                Head head = HeadOf(open.Path);
                if (head == null || head.Rev == open.BaseRev || (patterns.Count > 0 && !patterns.Any(p => p.IsMatch(open.Path))))
                    continue;
                m_result.Messages.Add(open.Path + " - resolved: yours kept over #" + head.Rev);
                open.BaseRev = head.Rev;
                resolved++;
            }
            if (resolved == 0)
                m_result.Warnings.Add("No file(s) to resolve.");
        }

        private int Counter(string name)
        {
            int value;
            m_state.Counters.TryGetValue(name, out value);
            return value;
        }

        private void Counter(List<string> args)
        {
            if (args.Count > 1)
            {
                m_state.Counters[args[0]] = int.Parse(args[1]);
                m_result.Messages.Add("Counter " + args[0] + " set.");
            }
            else
                m_result.Messages.Add(Counter(args[0]).ToString());
        }

        private Label LabelOf(string name)
        {
            Label label;
            if (!m_state.Labels.TryGetValue(name, out label))
            {
                label = new Label();
                label.Fields["Label"] = name;
                label.Fields["Owner"] = m_user;
                label.Fields["Description"] = "Created by " + m_user + ".";
                label.Fields["View"] = "//...";
            }
            return label;
        }

        private void LabelSpec(List<string> args, Dictionary<string, string> form)
        {
            if (Flag(args, "-o"))
                m_result.Form = new Dictionary<string, string>(LabelOf(args[0]).Fields);
            else if (Flag(args, "-i") && form != null)
            {
                Label label = LabelOf(form["Label"]);
                foreach (KeyValuePair<string, string> field in form)
                    label.Fields[field.Key] = field.Value;
                m_state.Labels[form["Label"]] = label;
                m_result.Messages.Add("Label " + form["Label"] + " saved.");
            }
            else
                throw new P4Exception("label takes -o <name> or -i with a form.");
        }

        /// <summary>Tags the head revisions of the files named that lie in the label's view.</summary>
        private void Tag(List<string> args)
        {
            string name = Option(args, "-l");
            if (name == null)
                throw new P4Exception("tag takes -l <label> and files.");
            Label label = LabelOf(name);
            m_state.Labels[name] = label;
            List<Regex> view = label.Fields["View"].Split('\n').Select(v => Pattern(v.Trim())).ToList();
            foreach (string file in args)
            {
                Regex pattern = Pattern(ToDepot(file));
                List<string> paths = m_state.Files.Where(f => f.Value.Action != "delete" && pattern.IsMatch(f.Key) && view.Any(v => v.IsMatch(f.Key)))
                    .Select(f => f.Key).OrderBy(p => p, StringComparer.Ordinal).ToList();
                if (paths.Count == 0)
                    m_result.Warnings.Add(file + " - no such file(s).");
                foreach (string path in paths)
                {
                    label.Tags[path] = m_state.Files[path].Rev;
                    m_result.Messages.Add(path + "#" + label.Tags[path] + " - added");
                }
            }
        }

        /// <summary>A client not yet saved has its Root in the current directory, as a new workspace has.</summary>
        private void ClientSpec(List<string> args, Dictionary<string, string> form)
        {
            if (Flag(args, "-o"))
            {
                string name = args.Count > 0 ? args[0] : m_client;
                Dictionary<string, string> client;
                if (!m_state.Clients.TryGetValue(name, out client))
                    client = new Dictionary<string, string> { { "Client", name }, { "Owner", m_user }, { "Root", Environment.CurrentDirectory } };
                m_result.Form = new Dictionary<string, string>(client);
            }
            else if (Flag(args, "-i") && form != null)
            {
                m_state.Clients[form["Client"]] = form;
                m_result.Messages.Add("Client " + form["Client"] + " saved.");
            }
            else
                throw new P4Exception("client takes -o [name] or -i with a form.");
        }

        private void Help(List<string> args)
        {
            // Perforce's help command covers many topics. Here any topic but "revisions", or any
            // other number of arguments, throws.
            if (args.Count != 1 || args[0] != "revisions")
                throw new P4Exception("This stand-in has help on 'revisions' only.");
            m_result.Messages.Add(
                "    A file argument may end in a revision or a range of them:\n\n" +
                "\tfile@n          up to change n\n" +
                "\tfile@n,@m       from change n to change m\n\n" +
                "    A depot path starts with //; '...' matches any part of a path, '*' any\n" +
                "    part of one folder name. Local paths map under the client's Root.\n");
        }
    }
}
