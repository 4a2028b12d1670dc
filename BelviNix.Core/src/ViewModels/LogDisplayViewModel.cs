/*
 * Loads up to MaxEntries log entries from the main database, keeping those whose severity is among
 * the switched-on flags, and shows them in Items. Initialization loads once, and each flag's
 * Changed event starts a fresh load in the background. A shared counter lets only the newest load
 * replace the list, so a slow earlier query cannot overwrite the result of a later filter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using MvvmCross.Plugin.FieldBinding;
using Prinonor.Common;
using Prinonor.Common.Debugging;
using Prinonor.Common.Extensions;
using Prinonor.Common.MvvmCross.Collections;
using Prinonor.Common.Sqlite.Utils.SqlLogger;
using BelviNix.Core.Services.Database;
using BelviNix.Core.ViewModels.Base;

namespace BelviNix.Core.ViewModels
{
    /// <summary>
    /// The main database's log entries, newest first, of the severities switched on.
    /// </summary>
    public class LogDisplayViewModel : BaseViewModel
    {
        /// <summary>
        /// Goes into the SQL limit clause, so older entries beyond this count are never shown.
        /// </summary>
        private const int MaxEntries = 500;

        private readonly IDatabaseService _databaseService;
        /// <summary>
        /// Shared by loads that run at the same time; Interlocked keeps two loads started together
        /// from getting the same number.
        /// </summary>
        private int _loadCount;

        public readonly MvxBatchObservableCollection<SqlLogEntry> Items = new MvxBatchObservableCollection<SqlLogEntry>();
        public readonly INC<bool> Trace = new NC<bool>(false);
        public readonly INC<bool> Debug = new NC<bool>(false);
        public readonly INC<bool> Info = new NC<bool>(true);
        public readonly INC<bool> Warning = new NC<bool>(true);
        public readonly INC<bool> Error = new NC<bool>(true);

        public LogDisplayViewModel(IDatabaseService databaseService)
        {
            _databaseService = databaseService.NotNull();
            foreach (var flag in new[] { Trace, Debug, Info, Warning, Error })
            {
                // The handler does not wait for the load, so toggling flags quickly can run
                // several loads at once.
                flag.Changed += (sender, e) => Load().FireAndForget();
            }
        }

        public override void Prepare()
        {
            base.Prepare();
            Title = TextSource.GetText("log_title");
        }

        protected override Task InitViewModelAsync()
        {
            return Load();
        }

        /// <summary>
        /// Builds a new snapshot on every read, so Load captures the flags as they are when it
        /// starts.
        /// </summary>
        public LogFilterSelection Filter => new LogFilterSelection
        {
            Trace = Trace.Value,
            Debug = Debug.Value,
            Info = Info.Value,
            Warning = Warning.Value,
            Error = Error.Value
        };

        private async Task Load()
        {
            var load = Interlocked.Increment(ref _loadCount);
            var severities = Severities(Filter).Cast<object>().ToArray();
            var entries = await _databaseService.RunInMainTransaction(c =>
            {
                var table = c.GetMapping<SqlLogEntry>().TableName;
                // There is one placeholder per shown severity, so with Info, Warning and Error on,
                // the clause reads "in (?, ?, ?)" and is bound to 2, 3 and 4.
                var placeholders = string.Join(", ", severities.Select(_ => "?"));
                var sql = $"select * from {table} where Severity in ({placeholders}) order by Timestamp desc, Id desc limit {MaxEntries}";
                return c.QueryAsync<SqlLogEntry>(sql, severities);
            }).AnyContext();
            // A filter changed meanwhile has started a newer load, whose entries count.
            if (load == _loadCount)
            {
                Items.ReplaceWith(entries);
            }
        }

        private static IEnumerable<int> Severities(LogFilterSelection filter)
        {
            var shown = new[] { filter.Trace, filter.Debug, filter.Info, filter.Warning, filter.Error };
            var levels = new[] { LogSeverity.Trace, LogSeverity.Debug, LogSeverity.Info, LogSeverity.Warning, LogSeverity.Error };
            // Flags and levels are paired by index, so both arrays must follow the enum's order;
            // the query compares the resulting ints with the Severity column.
            return levels.Where((level, index) => shown[index]).Select(level => (int)level);
        }
    }
}
