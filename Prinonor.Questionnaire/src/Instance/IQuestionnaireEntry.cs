/*
 * Contract for questionnaire tree nodes: change notification, validation and recursive enumeration
 * of descendants.
 */
using System;
using System.Collections.Generic;
using Prinonor.Questionnaire.Validation;

namespace Prinonor.Questionnaire.Instance
{
    public interface IQuestionnaireEntry
    {
        event EventHandler OnContentChanged;
        IEnumerable<QuestionValidationError> Validate();
        void ValidateSelf();
        IEnumerable<IQuestionnaireEntry> Iterate();
        void TriggerChangedEvent();
    }
}
