/*
 * Fills the sync parameter with fixed sample data where a server download would otherwise be
 * fetched, so later sync steps can run without a backend. Execute waits briefly, sets the download
 * progress text, then gives Downloaded a new SyncDownload built from four property getters:
 * clients, assessment kinds and two question lists. Each getter builds a fresh list on every read,
 * and the same parameter object is handed on to the next step. The confirmation step later sets
 * Downloaded back to null.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Prinonor.Common.Extensions;
using Prinonor.ContentModel.Progress;
using Prinonor.ContentModel.Threading;
using BelviNix.Core.Models.Database;
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Models.Network;

namespace BelviNix.Core.Services.Sync
{
    /// <summary>
    /// Supplies fixed sample data in place of a server download, shaped like a real SyncDownload.
    /// </summary>
    class SyncDownloadMockTask : TaskFunction<SyncParameter, SyncParameter>
    {

        /// <summary>
        /// Works on the parameter passed in and returns that same instance rather than a copy, so
        /// whatever earlier steps set on it stays in place.
        /// </summary>
        protected override async Task<SyncParameter> Execute(SyncParameter parameter, CancellationToken ct, IProgress<ProgressState> progress)
        {
            // The short delay keeps the step asynchronous so progress updates appear as they would
            // for a real download.
            await Task.Delay(100).AnyContext();

            // The text is passed in the same form as the strings the confirmation step sends to
            // this method, such as "message_done".
            parameter.SyncProgress.UpdateProgressText("sync_message_download");
            // Any earlier Downloaded value is replaced. Each of the four lists comes new from its
            // getter, so this download shares no list with a previous run.
            parameter.Downloaded = new SyncDownload
            {
                Clients = CreateClients,
                Assessments = Assessments,
                QuestionsMds = MdsFragen,
                QuestionsMh = MhFragen
            };

            return parameter;
        }

        /// <summary>
        /// A property that builds a new list on each read, so callers never share or mutate one
        /// instance.
        /// </summary>
        private List<Client> CreateClients
        {
            get
            {
                // Three clients with SpitexId 1 to 3. PatientId values are unrelated to SpitexId,
                // and the third entry uses non-ASCII letters in both names.
                return new List<Client>
                {
                    new Client { SpitexId = 1, Firstname = "Berta", Lastname = "Muster", PatientId = 1234567890 },
                    new Client { SpitexId = 2, Firstname = "Clara", Lastname = "Beispiel", PatientId = 42 },
                    new Client { SpitexId = 3, Firstname = "Ätherü", Lastname = "Öthersen", PatientId = 4711 }
                };
            }
        }

        /// <summary>
        /// Static, unlike CreateClients, since it reads no instance state. It still returns a new
        /// list on each read.
        /// </summary>
        private static List<RaiAssessment> Assessments
        {
            get
            {
                // Assessment ids run from 1 to 6 without gaps, with one label each.
                return new List<RaiAssessment>
                {
                    new RaiAssessment { Id = 1, Bezeichnung = "Erstassessment" },
                    new RaiAssessment { Id = 2, Bezeichnung = "Korrekturassessment" },
                    new RaiAssessment { Id = 3, Bezeichnung = "Signifik. Statusänderung" },
                    new RaiAssessment { Id = 4, Bezeichnung = "Re-Assessment" },
                    new RaiAssessment { Id = 5, Bezeichnung = "Austrittsassessment" },
                    new RaiAssessment { Id = 6, Bezeichnung = "Andere" },
                };
            }
        }


        private static List<RaiMdsFrage> MdsFragen
        {
            get
            {
                // Laufnr is the running number and SubLaufnr orders entries within it. With i
                // starting at 0, ids -1 through 3 get Laufnr 0, 1, 2, 3, 4. Ids 4 to 6 reuse i =
                // 4, with sub numbers 1 and 2 and, for id 6, the default.
                var i = 0;
                // After id 6, "Laufnr = i = 1" assigns 1 to i and uses that value, so the L
                // entries 1100 to 1102 start again at 1 with sub numbers 0, 1 and 2. Id 1500
                // resets i to 1 once more with sub number 0. In each radio-button entry, Raster
                // equals the number of comma-separated "n=label" options in Inhalt: 5, 6 and 5.
                return new List<RaiMdsFrage>
                {
                    new RaiMdsFrage {Id = -1, Bereich = "A", BereichBez = "Datum und Beurteilungsgrund", Fragetyp = QuestionType.SingleLineText, Laufnr = i, SubLaufnr = 0, Ueberschrift = "Name"},
                    new RaiMdsFrage { Id = 0, Bereich = "A", BereichBez = "Datum und Beurteilungsgrund", Fragetyp = QuestionType.TextOutput, Laufnr = ++i, SubLaufnr = 0, Ueberschrift = "Nur Output"},
                    new RaiMdsFrage {Id = 1, Bereich = "A", BereichBez = "Datum und Beurteilungsgrund", Fragetyp = QuestionType.SingleLineText, Laufnr = ++i, SubLaufnr = 0, Ueberschrift = "Name"},
                    new RaiMdsFrage {Id = 2, Bereich = "A", BereichBez = "Datum und Beurteilungsgrund", Fragetyp = QuestionType.Float, Laufnr = ++i, SubLaufnr = 0, Ueberschrift = "Beginn der Dokumentation"},
                    new RaiMdsFrage {Id = 3, Bereich = "A", BereichBez = "Datum und Beurteilungsgrund", Fragetyp = QuestionType.RadioButton, Laufnr = ++i, SubLaufnr = 0, Raster = 5, Inhalt = "1=Erste Beurteilung,2=Periodische Beurteilung,3=Signifikante Statusveränderung,4=Korrektur,5=Andere", Ueberschrift = "Beurteilungsgrund"},
                    new RaiMdsFrage {Id = 4, Bereich = "A", BereichBez = "Datum und Beurteilungsgrund", Fragetyp = QuestionType.RadioButton, Laufnr = i, SubLaufnr = 1, Raster = 6, Inhalt = "1=Allein,2=Mit Partner,3=Mit Partner und anderen (Kinder/Eltern/Freunde),4=Mit Kindern ohne Partner,5=Mit anderen Verwandten,6=In Gruppe mit Nichtverwandten", Ueberschrift = "Mit wem lebt die Klientin zusammen zum Zeitpunkt des Spitex-Einsatzes?"},
                    new RaiMdsFrage {Id = 5, Bereich = "A", BereichBez = "Datum und Beurteilungsgrund", Fragetyp = QuestionType.RadioButton, Laufnr = i, SubLaufnr = 2, Raster = 5, Inhalt = "1=Privathaus/Wohnung/Alters-Wohnung (ohne vorhergehenden Spitex-Einsatz),2=Privathaus/Wohnung/Alters-Wohnung (mit vorhergehenden Spitex-Einsatz),3=Betreutes Wohnen mit Dienstleistungen,4=Alters-/Pfelege-/Krankenheim,5=Anderer Ort", Ueberschrift = "Wo lebt die Klientin zum Zeitpunkt des Spitex-Einsatzes?"},
                    new RaiMdsFrage {Id = 6, Bereich = "A", BereichBez = "Datum und Beurteilungsgrund", Fragetyp = QuestionType.SingleLineText, Laufnr = i, Item = "I", Ueberschrift = "Individuelle Präzisierungen"},
                    new RaiMdsFrage {Id = 1100, Bereich = "L", BereichBez = "Ernährung/Flüssigkeitsstatus", Fragetyp = QuestionType.TextOutput, Ueberschrift = "Grösse und Gewicht", Laufnr = i = 1, SubLaufnr = 0},
                    new RaiMdsFrage {Id = 1101, Bereich = "L", BereichBez = "Ernährung/Flüssigkeitsstatus", Fragetyp = QuestionType.Float, Ueberschrift = "Grösse in cm", Laufnr = i, SubLaufnr = 1},
                    new RaiMdsFrage {Id = 1102, Bereich = "L", BereichBez = "Ernährung/Flüssigkeitsstatus", Fragetyp = QuestionType.Float, Ueberschrift = "Gewicht in kg", Laufnr = i, SubLaufnr = 2},
                    new RaiMdsFrage {Id = 1500, Bereich = "P", BereichBez = "Medikamente", Fragetyp = QuestionType.Float, Ueberschrift = "Anzahl Medikamente - Anzahl Medikamente (verschiedene Substanzgruppen) (verordnete und Selbstmedikation), die in den letzten 7 Tagen verarbreicht wurden", Laufnr = i = 1, SubLaufnr = 0},
                };
            }
        }

        private static List<RaiMhFrage> MhFragen
        {
            get
            {
                var i = 0;
                // The first entry sets i to 2, so all three O entries share Laufnr 2 and are
                // ordered by SubLaufnr 0, 1 and 2. The Float count, id 1400, comes first, and the
                // two text fields follow it.
                return new List<RaiMhFrage>
                {
                    new RaiMhFrage{Id = 1400, Bereich = "O", BereichBez = "Helfer", Fragetyp = QuestionType.Float, Ueberschrift = "Variable Anzahl Helfer", Laufnr = i = 2, SubLaufnr = 0},
                    new RaiMhFrage {Id = 1401, Bereich = "O", BereichBez = "Helfer", Fragetyp = QuestionType.SingleLineText, Ueberschrift = "Helfer Vorname", Laufnr = i, SubLaufnr = 1},
                    new RaiMhFrage {Id = 1402, Bereich = "O", BereichBez = "Helfer", Fragetyp = QuestionType.SingleLineText, Ueberschrift = "Helfer Nachname", Laufnr = i, SubLaufnr = 2},
                };
            }
        }
    }
}
