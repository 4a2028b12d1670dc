using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire.Items;
using BelviNix.Core.Preparer.QuestionMatcher;
using Prinonor.Common;
using Prinonor.Questionnaire.Blueprint;

namespace BelviNix.Core.Preparer
{
    /// <summary>
    /// Builds a questionnaire: the questions in area, sequence and sub-sequence order, each paired
    /// with its answer of the same version or a new one, run through the question preparer; the
    /// entries of a grouped question go to the group prepared before it that names it, the others
    /// to the page of their area.
    /// </summary>
    public abstract class QuestionnaireBasePreparer<TAnswer> : IQuestionnairePreparer where TAnswer : BasisAbklaerung, new()
    {
        private readonly IQuestionPreparer _questionPreparer;

        protected QuestionnaireBasePreparer(IQuestionPreparer questionPreparer)
        {
            _questionPreparer = questionPreparer.NotNull();
        }

        /// <summary>
        /// A new answer is added to the parameter's Answers when its question shows an entry, so
        /// that saving those answers saves everything the items write.
        /// </summary>
        public virtual Task<TallevioQuestionnaire> Prepare(QuestionnairePrepareParameter toPrepare, CancellationToken ct = default)
        {
            var areas = new List<(BasisFrage First, List<IQuestionnaireEntryBlueprint> Blueprints)>();
            var questions = toPrepare.RawQuestionnaire.Questions
                .OrderBy(q => q.Bereich, StringComparer.Ordinal)
                .ThenBy(q => q.Laufnr)
                .ThenBy(q => q.SubLaufnr)
                .ThenBy(q => q.Id);
            foreach (var rawQuestion in questions)
            {
                ct.ThrowIfCancellationRequested();
                var rawAnswer = toPrepare.Answers.ForQuestion(rawQuestion.Id).FirstOrDefault(a => a.Version == rawQuestion.Version);
                var isNew = rawAnswer == null;
                rawAnswer = rawAnswer ?? BasisAbklaerung.New<TAnswer>();
                PrepareRawAnswer(rawQuestion, rawAnswer, toPrepare);

                var blueprints = _questionPreparer.Prepare(rawQuestion, rawAnswer, toPrepare)?.ToList() ?? new List<IQuestionnaireEntryBlueprint>();
                foreach (var blueprint in blueprints)
                {
                    if (blueprint is TallevioQuestionBlueprint question)
                    {
                        question.UpdateAction = toPrepare.UpdateAction;
                    }
                    PrepareBlueprint(blueprint, rawQuestion, rawAnswer);
                }
                if (isNew && blueprints.Count > 0)
                {
                    toPrepare.Answers.Add(rawAnswer);
                }

                if (IsQuestionInGroup(rawQuestion) && AddToGroup(areas.SelectMany(a => a.Blueprints), rawQuestion, blueprints))
                {
                    continue;
                }
                if (areas.Count == 0 || areas[areas.Count - 1].First.Bereich != rawQuestion.Bereich)
                {
                    areas.Add((rawQuestion, new List<IQuestionnaireEntryBlueprint>()));
                }
                areas[areas.Count - 1].Blueprints.AddRange(blueprints);
            }

            var questionnaire = new TallevioQuestionnaire();
            foreach (var (first, blueprints) in areas.Where(a => a.Blueprints.Count > 0))
            {
                questionnaire.AddArea(first, blueprints);
            }
            return Task.FromResult(questionnaire);
        }

        private static bool AddToGroup(IEnumerable<IQuestionnaireEntryBlueprint> candidates, BasisFrage rawQuestion, List<IQuestionnaireEntryBlueprint> blueprints)
        {
            foreach (var candidate in candidates)
            {
                switch (candidate)
                {
                    case QuestionnaireDiagnosticGroup.Blueprint diagnosticGroup when diagnosticGroup.SubQuestionMatchers.Any(m => m.Matches(rawQuestion)):
                        diagnosticGroup.AddQuestionBlueprints(blueprints);
                        return true;
                    case QuestionnaireChoiceGroup.Blueprint choiceGroup when choiceGroup.SubQuestionMatcher?.Matches(rawQuestion) == true:
                        choiceGroup.SubQuestions.AddRange(blueprints);
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Ties the answer to its question and client; runs for stored and new answers alike.
        /// </summary>
        protected virtual void PrepareRawAnswer(BasisFrage rawQuestion, BasisAbklaerung rawAnswer, QuestionnairePrepareParameter parameter)
        {
            rawAnswer.Frage_Id = rawQuestion.Id;
            rawAnswer.Version = rawQuestion.Version;
            rawAnswer.Patientennummer = parameter.Patient.PatientId;
        }

        /// <summary>
        /// Binds an item template to the question and answer; for a group, its head question is
        /// prepared the same way (so overrides see it too).
        /// </summary>
        protected virtual void PrepareBlueprint(IQuestionnaireEntryBlueprint item, BasisFrage rawQuestion, BasisAbklaerung rawAnswer)
        {
            switch (item)
            {
                case TallevioQuestionBlueprint question:
                    question.RawQuestion = rawQuestion;
                    question.RawAnswer = rawAnswer;
                    break;
                case QuestionnaireDiagnosticGroup.Blueprint diagnosticGroup:
                    PrepareBlueprint(diagnosticGroup.MainQuestion, rawQuestion, rawAnswer);
                    break;
                case QuestionnaireChoiceGroup.Blueprint choiceGroup:
                    PrepareBlueprint(choiceGroup.Head, rawQuestion, rawAnswer);
                    break;
            }
        }

        /// <summary>
        /// True for questions whose entries belong into a group instead of onto their page.
        /// </summary>
        protected virtual bool IsQuestionInGroup(BasisFrage rawQuestion)
        {
            return false;
        }

        /// <summary>
        /// Moves an item that uses Wert to Extension1 when its question is one of the given ones.
        /// </summary>
        protected static void UseExtension1(TallevioQuestionBlueprint blueprint, BasisFrage rawQuestion, ICollection<long> extension1Fields)
        {
            if (extension1Fields.Contains(rawQuestion.Id) && blueprint.Source == AnswerSource.Wert)
            {
                blueprint.Source = AnswerSource.Extension1;
            }
        }

        /// <summary>
        /// Lets the first date field warn, through the validator, about its order with the second;
        /// does nothing unless both are shown.
        /// </summary>
        protected static void ConnectDates(TallevioQuestionnaire questionnaire, IQuestionMatcher first, IQuestionMatcher second, QuestionnaireDateInput.DateValidator validator)
        {
            var firstDate = questionnaire.FindField<QuestionnaireDateInput>(first);
            var secondDate = questionnaire.FindField<QuestionnaireDateInput>(second);
            if (firstDate != null && secondDate != null)
            {
                firstDate.ConnectOtherDateField(secondDate, validator);
            }
        }
    }
}
