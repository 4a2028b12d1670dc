// Stand-in for the company portal and the company backend, which cannot be had here.
// Keeps the data file: companies, login users, the synchronised records and the sync marks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelviNix.Backend
{
    /// <summary>
    /// Every record may carry a change number "_change" (missing: 0). An upload raises the
    /// counter "change_counter" and stamps what it touches. A download hands out a completeness
    /// token remembered with the counter; acknowledging it makes that counter the device's mark,
    /// and an incremental download returns the records above the mark.
    /// </summary>
    internal class DataStore
    {
        private const string ChangeField = "_change";

        private static readonly string[] AnswerLists = { "answers_admin", "answers_hw", "answers_mds", "answers_mh" };

        private static readonly string[] RecordLists =
        {
            "clients", "staff_members", "assessments",
            "questions_admin", "questions_hw", "questions_mds", "questions_mh",
            "answers_admin", "answers_hw", "answers_mds", "answers_mh"
        };

        private readonly object _lock = new object();
        private readonly string _path;
        private readonly JObject _data;

        public DataStore(string path)
        {
            _path = path;
            _data = Parse(File.ReadAllText(path)) as JObject ?? throw new InvalidDataException(path + " holds no JSON object");
        }

        /// <summary>
        /// Dates stay strings, so records go out exactly as they came in.
        /// </summary>
        public static JToken Parse(string json)
        {
            using (var reader = new JsonTextReader(new StringReader(json)) { DateParseHandling = DateParseHandling.None })
            {
                return JToken.ReadFrom(reader);
            }
        }

        public JObject FindCompany(string companyId)
        {
            lock (_lock)
            {
                return List("companies").OfType<JObject>()
                    .FirstOrDefault(c => string.Equals((string)c["id"], companyId, StringComparison.OrdinalIgnoreCase));
            }
        }

        public JObject FindCompanyByBackend(int backendId)
        {
            lock (_lock)
            {
                return List("companies").OfType<JObject>().FirstOrDefault(c => (int?)c["backend_id"] == backendId);
            }
        }

        public JObject FindUser(string userId)
        {
            lock (_lock)
            {
                return List("users").OfType<JObject>().FirstOrDefault(u => (string)u["user_id"] == userId?.Trim());
            }
        }

        public JObject Download(string device, bool full)
        {
            lock (_lock)
            {
                var marks = Section("device_marks");
                var mark = full || marks[device] == null ? -1L : (long)marks[device];
                var result = new JObject();
                foreach (var name in RecordLists)
                {
                    var records = List(name).OfType<JObject>().Where(r => Change(r) > mark).Select(r =>
                    {
                        var copy = (JObject)r.DeepClone();
                        copy.Remove(ChangeField);
                        return copy;
                    });
                    result[name] = new JArray(records);
                }

                // One pending token per device: a new download replaces an unacknowledged one.
                var pending = Section("pending_tokens");
                foreach (var stale in pending.Properties().Where(p => (string)p.Value["device"] == device).ToList())
                {
                    stale.Remove();
                }
                var token = BackendServer.NewToken();
                pending[token] = new JObject { ["device"] = device, ["change"] = Counter() };
                Save();

                result["completness_acknowledgement_token"] = token;
                return result;
            }
        }

        /// <summary>
        /// Stores uploaded answers as locked (codtr "0"), replacing answers with the same key (id
        /// and antwortguid). All stored answers of the same patients and type are stamped too,
        /// because the app deletes them locally after an upload.
        /// </summary>
        public int Upload(JObject upload)
        {
            lock (_lock)
            {
                var stored = 0;
                var change = Counter() + 1;
                foreach (var name in AnswerLists)
                {
                    var answers = (upload[name] as JArray)?.OfType<JObject>().ToList();
                    if (answers == null || answers.Count == 0)
                    {
                        continue;
                    }
                    var list = List(name);
                    var patients = new HashSet<string>();
                    foreach (var answer in answers)
                    {
                        var existing = list.OfType<JObject>().FirstOrDefault(a => SameKey(a, answer));
                        existing?.Remove();
                        var copy = (JObject)answer.DeepClone();
                        copy["codtr"] = "0";
                        list.Add(copy);
                        patients.Add((string)answer["patientnummer"]);
                        stored++;
                    }
                    foreach (var answer in list.OfType<JObject>().Where(a => patients.Contains((string)a["patientnummer"])))
                    {
                        answer[ChangeField] = change;
                    }
                }
                if (stored > 0)
                {
                    _data["change_counter"] = change;
                    Save();
                }
                return stored;
            }
        }

        public bool Acknowledge(string token)
        {
            lock (_lock)
            {
                var pending = Section("pending_tokens");
                if (!(pending[token] is JObject entry))
                {
                    return false;
                }
                Section("device_marks")[(string)entry["device"]] = entry["change"];
                pending.Remove(token);
                Save();
                return true;
            }
        }

        private static bool SameKey(JObject a, JObject b)
        {
            return (string)a["id"] == (string)b["id"]
                && string.Equals((string)a["antwortguid"], (string)b["antwortguid"], StringComparison.OrdinalIgnoreCase);
        }

        private static long Change(JObject record)
        {
            return (long?)record[ChangeField] ?? 0;
        }

        private long Counter()
        {
            return (long?)_data["change_counter"] ?? 0;
        }

        private JArray List(string name)
        {
            if (!(_data[name] is JArray list))
            {
                _data[name] = list = new JArray();
            }
            return list;
        }

        private JObject Section(string name)
        {
            if (!(_data[name] is JObject section))
            {
                _data[name] = section = new JObject();
            }
            return section;
        }

        private void Save()
        {
            var temp = _path + ".tmp";
            File.WriteAllText(temp, _data.ToString(Formatting.Indented));
            File.Move(temp, _path, true);
        }
    }
}
