/*
 * Runs each questionnaire preparer over a small question set and compares the built tree with
 * Shape. Each test then sets field values, calls PrepareRawAnswers and reads back the answers
 * written into the parameter. The expected shapes show which entries each question yields: a name
 * question becomes three text inputs, a question with an Inhalt list becomes a radio button that
 * is sometimes followed by a text field, and a question with a null title yields nothing.
 * Dependent fields appear only once a radio value is chosen. Prefilled values come from the
 * parameter's client, its staff member and today's date.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BelviNix.Core.Models.Database.User.Questionnaire;
using BelviNix.Core.Models.ViewItems.Questionnaire.Items;
using BelviNix.Core.Preparer;
using BelviNix.Core.Services.Questionnaire;
using Xunit;
using static BelviNix.Tests.Questionnaire.QuestionnaireTestData;

namespace BelviNix.Tests.Questionnaire
{
    public class PreparerTests
    {
        [Fact]
        public async Task AdminV2()
        {
            var parameter = Parameter(QuestionnaireType.Admin, new BasisFrage[]
            {
                Q<RaiAdminFrage>(1, "AA1", 3), Q<RaiAdminFrage>(3, "AA3", 4, inhalt: "1=weiblich,2=männlich"), Q<RaiAdminFrage>(5, "AA14", 6),
                Q<RaiAdminFrage>(12, "AA4", 3, title: null), Q<RaiAdminFrage>(19, "AA13", 4, 8, "1=Rollstuhl,2=Andere"),
                Q<RaiAdminFrage>(21, "BB51", 3, 1), Q<RaiAdminFrage>(43, "BB9", 5), Q<RaiAdminFrage>(30, "GG1a1", 3, 1), Q<RaiAdminFrage>(31, "GG1a2", 3),
            });
            var questionnaire = await new QuestionnaireAdminPreparer().Prepare(parameter);

            // AA1 becomes three text inputs, AA14 a text output, and AA13 a radio button followed
            // by a text input; AA4, which has a null title, yields no entry.
            Assert.Equal("AA1:TextInput AA1:TextInput AA1:TextInput AA3:RadioButton AA14:TextOutput AA13:RadioButton AA13:TextInput "
                + "BB51:DateInput BB9:SingleCheckbox GG1a1:DateInput GG1a2:TextInput", questionnaire.Shape());
            // Areas come out in order of first appearance, keyed by the leading letters of each
            // item.
            Assert.Equal(new[] { "AA", "BB", "GG" }, questionnaire.Areas.Select(a => a.Key));
            // Question 12, the untitled AA4, does not even get an answer row.
            Assert.Empty(parameter.Answers.ForQuestion(12));

            questionnaire.Field<QuestionnaireRadioButton>("AA3").Value.Value = "2";
            questionnaire.PrepareRawAnswers();
            // A radio value lands in Extension1 and leaves Wert null.
            Assert.Equal(("2", null), (parameter.AnswerOf(3).Extension1, parameter.AnswerOf(3).Wert));
            // AA1 takes the client's first name into Extension1 and last name into Extension2
            // without any input.
            Assert.Equal(("Anna", "Muster"), (parameter.AnswerOf(1).Extension1, parameter.AnswerOf(1).Extension2));
            // GG1a1 defaults to today in dd.M.yyyy format, and GG1a2 to the staff member's full
            // name.
            Assert.Equal(DateTime.Today.ToString("dd.M.yyyy"), parameter.AnswerOf(30).Wert);
            Assert.Equal("Eva Pflege", parameter.AnswerOf(31).Wert);
        }

        [Fact]
        public async Task AdminV3()
        {
            var parameter = Parameter(QuestionnaireType.Admin, new BasisFrage[]
            {
                Q<RaiAdminFrage>(4, "A3", 3), Q<RaiAdminFrage>(6, "A5", 3, title: null), Q<RaiAdminFrage>(8, "A6I", 3),
                Q<RaiAdminFrage>(10, "B1", 3, 2), Q<RaiAdminFrage>(12, "B3", 1, 5), Q<RaiAdminFrage>(13, "B4", 1, 6), Q<RaiAdminFrage>(36, "C2", 3),
            });
            var questionnaire = await new QuestionnaireAdminPreparerV3().Prepare(parameter);

            // A5, which has a null title, is absent; C2 becomes a date input and a text input that
            // both write to answer 36.
            Assert.Equal("A3:TextInput A6I:TextInput B1:DateInput B3:IntInput B4:FloatInput C2:DateInput C2:TextInput", questionnaire.Shape());
            Assert.True(questionnaire.Field<QuestionnaireTextInput>("A6I").IsMultiLine);
            // B1, given type 2, is built as a date-time input.
            Assert.True(questionnaire.Field<QuestionnaireDateInput>("B1").IsDateTime);

            questionnaire.Field<QuestionnaireTextInput>("A3").Value.Value = "Bern";
            questionnaire.Field<QuestionnaireDateInput>("C2").Value.Value = new DateTime(2024, 3, 5);
            questionnaire.Field<QuestionnaireTextInput>("C2").Value.Value = "Spital";
            questionnaire.PrepareRawAnswers();
            Assert.Equal("Bern", parameter.AnswerOf(4).Extension1);
            // The C2 date goes into Wert as 05.3.2024 and its text into Extension2 of the same
            // answer; A3's text goes into Extension1, not Wert.
            Assert.Equal(("05.3.2024", "Spital"), (parameter.AnswerOf(36).Wert, parameter.AnswerOf(36).Extension2));
        }

        [Fact]
        public async Task MdsV2()
        {
            // A stored answer for question 1 with an old first name shows whether the preparer
            // reuses it or replaces it.
            var stored = Answer<RaiAbklaerungMds>(1, null);
            stored.Extension1 = "Alt";
            var parameter = Parameter(QuestionnaireType.Mds, new BasisFrage[]
            {
                Q<RaiMdsFrage>(1, "A1", 3), Q<RaiMdsFrage>(2, "A2", 3, 1), Q<RaiMdsFrage>(5, "A4b", 3, title: null),
                Q<RaiMdsFrage>(66, "B7", 4, 9, "1=keine,2=Andere"), Q<RaiMdsFrage>(100, "L1a", 1, 6), Q<RaiMdsFrage>(150, "P1", 1, 5),
                Q<RaiMdsFrage>(202, "S1a", 3, 1), Q<RaiMdsFrage>(210, "S2", 3),
            }, stored);
            var questionnaire = await new QuestionnaireMdsPreparer().Prepare(parameter);

            // ChoiceGroup is not a question, so Shape prints it with an empty item; A4b, which has
            // a null title, is absent.
            Assert.Equal("A1:TextInput A1:TextInput A1:TextInput A2:DateInput :ChoiceGroup B7:RadioButton L1a:FloatInput P1:IntInput "
                + "S1a:DateInput S2:TextInput", questionnaire.Shape());
            // The stored instance is kept, but its Extension1 is already overwritten with the
            // client's first name during preparation, before PrepareRawAnswers runs.
            Assert.Same(stored, parameter.AnswerOf(1));
            Assert.Equal("Anna", stored.Extension1);

            questionnaire.Field<QuestionnaireRadioButton>("B7").Value.Value = "2";
            questionnaire.Field<QuestionnaireTextInput>("B7").Value.Value = "Implantat";
            questionnaire.PrepareRawAnswers();
            // B7's radio button and its text field share answer 66: the value goes into Extension1
            // and the text into Extension2.
            Assert.Equal(("2", "Implantat"), (parameter.AnswerOf(66).Extension1, parameter.AnswerOf(66).Extension2));
        }

        [Fact]
        public async Task MdsV3()
        {
            var parameter = Parameter(QuestionnaireType.Mds, new BasisFrage[]
            {
                Q<RaiMdsFrage>(1, "A1a", 3, icode: "iA1c"), Q<RaiMdsFrage>(2, "A1b", 3, icode: "iA1a"), Q<RaiMdsFrage>(4, "A3", 3, title: null, icode: "iA3"),
                Q<RaiMdsFrage>(101, "K1a", 1, 6), Q<RaiMdsFrage>(315, "Z2", 3), Q<RaiMdsFrage>(316, "Z3", 5),
            });
            var questionnaire = await new QuestionnaireMdsPreparerV3().Prepare(parameter);

            // A3, which has a null title, is absent; Z2 becomes a date input followed by a text
            // input.
            Assert.Equal("A1a:TextInput A1b:TextInput K1a:FloatInput Z2:DateInput Z2:TextInput Z3:SingleCheckbox", questionnaire.Shape());
            questionnaire.PrepareRawAnswers();
            // A1a receives the last name and A1b the first name, each in Extension1.
            Assert.Equal(("Muster", "Anna"), (parameter.AnswerOf(1).Extension1, parameter.AnswerOf(2).Extension1));
            // Z3 is never touched, yet its answer is written as "0" in Wert.
            Assert.Equal("0", parameter.AnswerOf(316).Wert);
        }

        [Fact]
        public async Task Hw()
        {
            var parameter = Parameter(QuestionnaireType.Hw, new BasisFrage[]
            {
                Q<RaiHwFrage>(1, "U01", 3), Q<RaiHwFrage>(3, "U02a", 3, title: null), Q<RaiHwFrage>(10, "U031a", 4, inhalt: "0=Nein,1=Ja"),
                Q<RaiHwFrage>(20, "U11", 1, 7), Q<RaiHwFrage>(40, "U041", 4, inhalt: "1=keine,2=viele"), Q<RaiHwFrage>(41, "U042", 3),
                Q<RaiHwFrage>(106, "U16", 3), Q<RaiHwFrage>(171, "U172", 3),
            });
            var questionnaire = await new QuestionnaireHwPreparer().Prepare(parameter);

            // Before U031a is answered, U041 and U042 are missing; U02a, which has a null title,
            // is absent, and U11 gets a text input after its int input.
            Assert.Equal("U01:TextInput U01:TextInput U01:TextInput :ChoiceGroup U031a:RadioButton U11:IntInput U11:TextInput U16:TextInput U172:TextInput",
                questionnaire.Shape());
            questionnaire.Field<QuestionnaireRadioButton>("U031a").Value.Value = "1";
            // Choosing 1 for U031a inserts U041 and U042 directly after it, ahead of U11.
            Assert.Contains(":ChoiceGroup U031a:RadioButton U041:RadioButton U042:TextInput U11:IntInput", questionnaire.Shape());

            questionnaire.Field<QuestionnaireTextInput>("U16").Value.Value = "Treppe";
            questionnaire.Field<QuestionnaireTextInput>("U042").Value.Value = "Teppich";
            questionnaire.PrepareRawAnswers();
            // U16's text goes into Extension1, while U042's text goes into Wert.
            Assert.Equal(("Treppe", "Teppich"), (parameter.AnswerOf(106).Extension1, parameter.AnswerOf(41).Wert));
            Assert.Equal(("Anna", "Muster"), (parameter.AnswerOf(1).Extension1, parameter.AnswerOf(1).Extension2));
        }

        [Fact]
        public async Task Mh()
        {
            var parameter = Parameter(QuestionnaireType.Mh, new BasisFrage[]
            {
                Q<RaiMhFrage>(1, "A0", 3, icode: "CHA0"), Q<RaiMhFrage>(5, "A4", 3, title: null, icode: "CHA4"), Q<RaiMhFrage>(10, "A3", 4, inhalt: "1=w,2=m", icode: "CHA3"),
                Q<RaiMhFrage>(11, "A7a", 3, icode: "CHA7a"), Q<RaiMhFrage>(355, "A2a", 3, icode: "iA2a"),
                Q<RaiMhFrage>(21, "B3", 4, inhalt: "1=Allein,2=Mit anderen", icode: "CHB3"),
                Q<RaiMhFrage>(360, "R1a", 4, inhalt: "0=Nein,1=Ja", icode: "CHR1a"), Q<RaiMhFrage>(361, "R1b", 3, icode: "CHR1b"), Q<RaiMhFrage>(494, "U1", 3, icode: "iU1"),
            });
            var questionnaire = await new QuestionnaireMhPreparer().Prepare(parameter);

            // R1a is wrapped in a DiagnosticGroup, and R1b is not shown while R1a has no value;
            // A4, which has a null title, is absent.
            Assert.Equal("A0:TextInput A0:TextInput A0:TextInput A3:RadioButton A7a:TextInput A2a:TextInput :ChoiceGroup B3:RadioButton "
                + "R1a:DiagnosticGroup R1a:RadioButton U1:TextInput", questionnaire.Shape());
            // A7a gets a MaxLength of 160.
            Assert.Equal(160, questionnaire.Field<QuestionnaireTextInput>("A7a").MaxLength);
            questionnaire.Field<QuestionnaireRadioButton>("B3").Value.Value = "2";
            // Choosing 2 for B3 adds a text input directly after it.
            Assert.Contains("B3:RadioButton B3:TextInput", questionnaire.Shape());

            questionnaire.Field<QuestionnaireRadioButton>("A3").Value.Value = "1";
            questionnaire.PrepareRawAnswers();
            // A3's choice goes into Extension1 of answer 10, and A2a is prefilled with the
            // client's last name in Wert of answer 355.
            Assert.Equal(("1", "Muster"), (parameter.AnswerOf(10).Extension1, parameter.AnswerOf(355).Wert));
        }
    }
}
