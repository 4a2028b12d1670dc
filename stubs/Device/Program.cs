// Stand-in for the phone: does what Android and MvvmCross do at launch (create the app's
// Application subclass and call OnCreate, create its Setup, run the setup lifecycle, start the
// app) and then shows the current screen as plain text lines on standard output, reading
// commands from standard input, one per line:
//   show | show N          the screen again, or list item N as a screen
//   Field = text           sets an INC field (N.Field = text: a field of list item N)
//   Command | Command N    runs a command (with list item N as parameter; N.Command: item N's)
//   back                   closes the current screen
//   offline | online       the network state
//   wait Screen [seconds]  waits (default 30 s) until the view model type Screen is on top
//   quit                   ends (so does the end of input)
// An open date picker takes the next line: a date (yyyy-MM-dd or yyyy-MM-dd HH:mm) or "cancel".
// A screen is printed when one opens or closes and after each command:
//   screen <view model type>, title <Title>, field <name> = <value>, text <name> = <value>,
//   list <name>, item <n> = <text> (numbered across all lists), command <name>, end
// Validation errors and log entries are shown through the app's registered converters,
// radio options as their text and key.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Android.App;
using Android.Runtime;
using BelviNix.Core.Models.ViewItems.Questionnaire.Items;
using MvvmCross;
using MvvmCross.Commands;
using MvvmCross.Converters;
using MvvmCross.Navigation;
using MvvmCross.Platforms.Android.Core;
using MvvmCross.Plugin.FieldBinding;
using MvvmCross.ViewModels;
using Prinonor.Common.Sqlite.Utils.SqlLogger;
using Prinonor.Questionnaire.Validation;
using Xamarin.Essentials;

namespace Device
{
    public static class Program
    {
        private const string AppAssemblyName = "BelviNix.Droid";

        private static readonly object _outputLock = new object();
        private static IMvxNavigationService _navigation;
        private static TaskCompletionSource<DateTime?> _datePicker;
        private static bool _endOfInput;

        public static async Task<int> Main()
        {
            try
            {
                Launch();
                await RunUntilDone(Mvx.IoCProvider.Resolve<IMvxAppStart>().StartAsync());
            }
            catch (Exception e)
            {
                Print($"error: {Describe(e)}");
                return 1;
            }

            while (!_endOfInput)
            {
                var line = ReadLine();
                if (line == null || line == "quit")
                {
                    break;
                }
                if (_datePicker != null)
                {
                    AnswerDatePicker(line);
                    continue;
                }
                if (line.Length == 0)
                {
                    continue;
                }
                try
                {
                    await Execute(line);
                }
                catch (Exception e)
                {
                    Print($"error: {Describe(e)}");
                }
            }
            return 0;
        }

        /// <summary>
        /// The application and the setup are the app assembly's subclasses of Application and
        /// MvxAndroidSetup; the navigation events print the screen.
        /// </summary>
        private static void Launch()
        {
            var types = Assembly.Load(AppAssemblyName).GetTypes().Where(t => !t.IsAbstract).ToList();
            var applicationType = types.Single(t => typeof(Application).IsAssignableFrom(t));
            var application = (Application)Activator.CreateInstance(applicationType, IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            application.OnCreate();

            var setup = (MvxAndroidSetup)Activator.CreateInstance(types.Single(t => typeof(MvxAndroidSetup).IsAssignableFrom(t)));
            setup.PlatformInitialize(application);
            setup.InitializePrimary();
            setup.InitializeSecondary();

            DatePrompt.Handler = OpenDatePicker;
            _navigation = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
            _navigation.AfterNavigate += (sender, e) => PrintScreen(Top(), $"opened {e.ViewModel.GetType().Name}");
            _navigation.AfterClose += (sender, e) => PrintScreen(Top(), $"closed {e.ViewModel.GetType().Name}");
        }

        private static string ReadLine()
        {
            var line = Console.ReadLine();
            _endOfInput |= line == null;
            return line?.Trim();
        }

        private static object Top() => _navigation.Stack.LastOrDefault();

        private static async Task Execute(string line)
        {
            var words = line.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "show":
                    PrintScreen(words.Length > 1 ? ItemOf(Top(), words[1]) : Top());
                    return;
                case "back":
                    var top = Top() ?? throw new InvalidOperationException("no screen is open");
                    await RunUntilDone(_navigation.Close((IMvxViewModel)top));
                    return;
                case "offline":
                case "online":
                    Connectivity.SetNetworkAccess(words[0] == "online" ? NetworkAccess.Internet : NetworkAccess.None);
                    Print($"network {Connectivity.NetworkAccess}");
                    return;
                case "wait":
                    await WaitFor(words.Length > 1 ? words[1] : throw new ArgumentException("wait needs a screen name"));
                    return;
            }

            var equals = line.IndexOf('=');
            if (equals > 0)
            {
                SetField(line.Substring(0, equals).Trim(), line.Substring(equals + 1).Trim());
            }
            else
            {
                await RunCommand(words[0], words.Length > 1 ? words[1] : null);
            }
        }

        private static async Task WaitFor(string argument)
        {
            var words = argument.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var deadline = DateTime.UtcNow.AddSeconds(words.Length > 1 ? double.Parse(words[1], CultureInfo.InvariantCulture) : 30);
            while (Top()?.GetType().Name != words[0])
            {
                if (DateTime.UtcNow > deadline)
                {
                    throw new TimeoutException($"{words[0]} did not open");
                }
                await Task.Delay(50);
            }
        }

        /// <summary>
        /// "N.Name" is the member Name of list item N, otherwise the current screen's.
        /// </summary>
        private static (object Target, Member Member) Find(string name, bool command)
        {
            var target = Top();
            var dot = name.IndexOf('.');
            if (dot > 0)
            {
                target = ItemOf(target, name.Substring(0, dot));
                name = name.Substring(dot + 1);
            }
            var member = Members(target).FirstOrDefault(m => (command ? IsCommand(m) : IsField(m)) && string.Equals(m.Name, name, StringComparison.OrdinalIgnoreCase))
                ?? throw new ArgumentException($"no such {(command ? "command" : "field")}: {name}");
            return (target, member);
        }

        private static void SetField(string name, string text)
        {
            var (target, member) = Find(name, false);
            var field = member.Get(target);
            var valueType = IncValueType(field.GetType());
            var value = valueType == typeof(string) ? text : TypeDescriptor.GetConverter(valueType).ConvertFromInvariantString(text);
            typeof(INC<>).MakeGenericType(valueType).GetProperty(nameof(INC<object>.Value)).SetValue(field, value);
            Print($"set {member.Name} = {Format(((INotifyChange)field).Value)}");
        }

        /// <summary>
        /// Async commands are awaited through ExecuteAsync, others run on the thread pool; the
        /// screen is printed afterwards.
        /// </summary>
        private static async Task RunCommand(string name, string itemNumber)
        {
            var (target, member) = Find(name, true);
            var command = (ICommand)member.Get(target);
            var parameter = itemNumber == null ? null : ItemOf(target, itemNumber);
            if (command == null || !command.CanExecute(parameter))
            {
                Print($"disabled {member.Name}");
                return;
            }

            Print($"run {member.Name}");
            var asyncInterface = command.GetType().GetInterfaces()
                .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IMvxAsyncCommand<>));
            var task = command is IMvxAsyncCommand asyncCommand
                ? asyncCommand.ExecuteAsync(parameter)
                : asyncInterface != null
                    ? (Task)asyncInterface.GetMethod(nameof(IMvxAsyncCommand.ExecuteAsync)).Invoke(command, new[] { parameter })
                    : Task.Run(() => command.Execute(parameter));
            try
            {
                await RunUntilDone(task);
                Print($"done {member.Name}");
            }
            catch (Exception e)
            {
                Print($"error: {Describe(e)}");
            }
            PrintScreen(Top());
        }

        /// <summary>
        /// Waits for the task; meanwhile an open date picker is answered with the next input lines.
        /// </summary>
        private static async Task RunUntilDone(Task task)
        {
            while (!task.IsCompleted)
            {
                if (_datePicker != null && !_endOfInput)
                {
                    AnswerDatePicker(ReadLine());
                }
                else
                {
                    await Task.WhenAny(task, Task.Delay(50));
                }
            }
            await task;
        }

        private static Task<DateTime?> OpenDatePicker(string title, DateTime? initial)
        {
            var picker = new TaskCompletionSource<DateTime?>(TaskCreationOptions.RunContinuationsAsynchronously);
            Interlocked.Exchange(ref _datePicker, picker)?.TrySetResult(null);
            Print($"datepicker {Format(title)} = {Format(initial)}");
            return picker.Task;
        }

        /// <summary>
        /// A date closes the picker with it, "cancel" or the end of input with null.
        /// </summary>
        private static void AnswerDatePicker(string line)
        {
            DateTime? date = null;
            if (line != null && line != "cancel")
            {
                if (!DateTime.TryParse(line, CultureInfo.InvariantCulture, DateTimeStyles.None, out var parsed))
                {
                    Print($"error: not a date: {line}");
                    return;
                }
                date = parsed;
            }
            Interlocked.Exchange(ref _datePicker, null)?.TrySetResult(date);
        }

        private static object ItemOf(object target, string number)
        {
            var items = Lists(target).SelectMany(l => l.Items).ToList();
            return int.TryParse(number, out var n) && n >= 1 && n <= items.Count
                ? items[n - 1]
                : throw new ArgumentException($"no list item {number}");
        }

        private static void PrintScreen(object target, string headline = null)
        {
            var lines = new List<string>();
            if (headline != null)
            {
                lines.Add(headline);
            }
            lines.Add($"screen {target?.GetType().Name ?? "(none)"}");
            if (target != null)
            {
                var members = Members(target).ToList();
                var title = members.FirstOrDefault(m => m.Name == "Title" && (m.Type == typeof(string) || IsField(m)));
                if (title != null)
                {
                    lines.Add($"title {Show(title, target)}");
                }
                lines.AddRange(members.Where(m => m != title && IsField(m)).Select(m => $"field {m.Name} = {Show(m, target)}"));
                lines.AddRange(members.Where(m => m != title && m.Type == typeof(string)).Select(m => $"text {m.Name} = {Show(m, target)}"));
                var number = 0;
                foreach (var list in Lists(target))
                {
                    lines.Add($"list {list.Name}");
                    lines.AddRange(list.Error != null
                        ? new[] { $"error: {list.Error}" }
                        : list.Items.Select(item => $"item {++number} = {ItemText(item)}"));
                }
                lines.AddRange(members.Where(IsCommand).Select(m => $"command {m.Name}"));
            }
            lines.Add("end");
            Print(lines.ToArray());
        }

        private static IEnumerable<(string Name, IReadOnlyList<object> Items, string Error)> Lists(object target)
        {
            foreach (var member in Members(target).Where(IsList))
            {
                IReadOnlyList<object> items;
                string error = null;
                try
                {
                    items = ((IEnumerable)member.Get(target))?.Cast<object>().ToList() ?? new List<object>();
                }
                catch (Exception e)
                {
                    items = new List<object>();
                    error = Describe(e);
                }
                yield return (member.Name, items, error);
            }
        }

        private static string ItemText(object item)
        {
            var property = item?.GetType().GetProperties().FirstOrDefault(p => p.Name == "DisplayName" && p.GetIndexParameters().Length == 0)
                ?? item?.GetType().GetProperties().FirstOrDefault(p => p.Name == "Title" && p.GetIndexParameters().Length == 0);
            return property == null ? Format(item) : Show(new Member(property.Name, property.PropertyType, property.GetValue), item);
        }

        /// <summary>
        /// A member's value for display (an INC field's Value), or the error its getter throws.
        /// </summary>
        private static string Show(Member member, object target)
        {
            try
            {
                var value = member.Get(target);
                return Format(value is INotifyChange field ? field.Value : value);
            }
            catch (Exception e)
            {
                return $"(error: {Describe(e)})";
            }
        }

        private static string Format(object value)
        {
            var text = value switch
            {
                null => "",
                ValidationError error => Convert("ValidationErrorToString", error),
                SqlLogEntry entry => $"{entry.Timestamp.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture)} {Convert("LogSeverityToString", entry.Severity)} {entry.Message}",
                QuestionnaireRadioButton.Option option => $"{option.Text} (key {option.Key})",
                DateTime date => date.ToString(date.TimeOfDay == TimeSpan.Zero ? "yyyy-MM-dd" : "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture),
                IFormattable formattable => formattable.ToString(null, CultureInfo.InvariantCulture),
                _ => value.ToString() ?? ""
            };
            return text.Replace("\r", "").Replace("\n", "\\n");
        }

        /// <summary>
        /// A value as the phone's layouts show it, through the app's registered converter.
        /// </summary>
        private static string Convert(string converterName, object value)
        {
            return (string)Mvx.IoCProvider.Resolve<IMvxValueConverterRegistry>().Find(converterName)
                .Convert(value, typeof(string), null, CultureInfo.CurrentUICulture);
        }

        private static string Describe(Exception exception)
        {
            while ((exception is TargetInvocationException || exception is AggregateException) && exception.InnerException != null)
            {
                exception = exception.InnerException;
            }
            return $"{exception.GetType().Name}: {exception.Message}";
        }

        private static void Print(params string[] lines)
        {
            lock (_outputLock)
            {
                foreach (var line in lines)
                {
                    Console.WriteLine(line);
                }
                Console.Out.Flush();
            }
        }

        private sealed record Member(string Name, Type Type, Func<object, object> Get);

        /// <summary>
        /// The public instance fields, then the public readable non-indexed properties.
        /// </summary>
        private static IEnumerable<Member> Members(object target)
        {
            var type = target?.GetType() ?? typeof(object);
            return type.GetFields(BindingFlags.Public | BindingFlags.Instance)
                .Select(f => new Member(f.Name, f.FieldType, f.GetValue))
                .Concat(type.GetProperties(BindingFlags.Public | BindingFlags.Instance)
                    .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                    .Select(p => new Member(p.Name, p.PropertyType, p.GetValue)));
        }

        private static Type IncValueType(Type type) => type.GetInterfaces().Append(type)
            .FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(INC<>))?.GetGenericArguments()[0];

        private static bool IsField(Member member) => IncValueType(member.Type) != null;

        private static bool IsCommand(Member member) => typeof(ICommand).IsAssignableFrom(member.Type);

        private static bool IsList(Member member) => typeof(IEnumerable).IsAssignableFrom(member.Type) && member.Type != typeof(string) && !IsField(member);
    }
}
