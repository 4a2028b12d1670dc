/*
 * Checks the cross-field rules that the preparers attach. Date fields warn when their order is
 * wrong, number ranges warn for stored values as well as typed ones, mandatory and numeric-format
 * checks raise errors, and some fields appear or vanish with a radio choice. Each test sets
 * Value.Value directly and reads Warning, Error, Validate or Shape at once, so the rules must
 * react synchronously to value changes. The last test checks how the factory maps questionnaire
 * type and version to a preparer.
 */
using System;
using System.ComponentModel;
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
    public class QuestionnaireRuleTests
    {
        [Fact]
        public async Task DateOrderWarnings()
        {
            var admin = await new QuestionnaireAdminPreparer().Prepare(Parameter(QuestionnaireType.Admin, new BasisFrage[]
            {
                Q<RaiAdminFrage>(20, "AA11", 3, 1), Q<RaiAdminFrage>(21, "BB51", 3, 1), Q<RaiAdminFrage>(22, "GG21", 3, 1),
            }));
            var aa11 = admin.Field<QuestionnaireDateInput>("AA11");
            var bb51 = admin.Field<QuestionnaireDateInput>("BB51");
            var gg21 = admin.Field<QuestionnaireDateInput>("GG21");

            // AA11 warns while GG21 is empty and while AA11 falls after GG21: 10 against 10 March
            // passes, 10 against 9 March warns.
            aa11.Value.Value = new DateTime(2024, 3, 10);
            Assert.Equal("questionnaire_admin_validation_aa1", aa11.Warning.Value?.Key);
            gg21.Value.Value = new DateTime(2024, 3, 10);
            Assert.Null(aa11.Warning.Value);
            gg21.Value.Value = new DateTime(2024, 3, 9);
            Assert.Equal("questionnaire_admin_validation_aa1", aa11.Warning.Value?.Key);

            // With AA11 on 10 March and GG21 on 9 March, BB51 on 8 March warns but one day earlier
            // does not, so the boundary lies between those two days.
            bb51.Value.Value = new DateTime(2024, 3, 8);
            Assert.Equal("questionnaire_admin_validation_bb5", bb51.Warning.Value?.Key);
            bb51.Value.Value = new DateTime(2024, 3, 7);
            Assert.Null(bb51.Warning.Value);

            var mh = await new QuestionnaireMhPreparer().Prepare(Parameter(QuestionnaireType.Mh, new BasisFrage[]
            {
                Q<RaiMhFrage>(14, "A9", 3, 1, icode: "iA9"), Q<RaiMhFrage>(20, "B2", 3, 1, icode: "iB2"), Q<RaiMhFrage>(495, "U2", 3, 1, icode: "iU2"),
            }));
            var a9 = mh.Field<QuestionnaireDateInput>("A9");
            var b2 = mh.Field<QuestionnaireDateInput>("B2");
            // A9 on 1 March with B2 on 5 March puts a warning on A9; moving A9 to the same day
            // clears both warnings.
            a9.Value.Value = new DateTime(2024, 3, 1);
            b2.Value.Value = new DateTime(2024, 3, 5);
            Assert.Equal("questionnaire_mh_validation_a9", a9.Warning.Value?.Key);
            a9.Value.Value = new DateTime(2024, 3, 5);
            Assert.Null(a9.Warning.Value);
            Assert.Null(b2.Warning.Value);
            // U2 on 6 March, one day after B2, puts the warning on B2.
            mh.Field<QuestionnaireDateInput>("U2").Value.Value = new DateTime(2024, 3, 6);
            Assert.Equal("questionnaire_mh_validation_b2", b2.Warning.Value?.Key);
        }

        [Fact]
        public async Task NumberRangeWarningsShowForStoredAndChangedValues()
        {
            var questionnaire = await new QuestionnaireMdsPreparer().Prepare(Parameter(QuestionnaireType.Mds,
                new BasisFrage[] { Q<RaiMdsFrage>(100, "L1a", 1, 6) }, Answer<RaiAbklaerungMds>(100, "250")));
            var height = questionnaire.Field<QuestionnaireFloatInput>("L1a");

            // The stored value 250 is already checked during preparation, so the warning shows
            // before any edit.
            Assert.Equal("questionnaire_mds_validation_l1a", height.Warning.Value?.Key);
            // A comma decimal is accepted: 150,5 is in range while 99 is not, and an empty value
            // clears the warning instead of counting as out of range.
            height.Value.Value = "150,5";
            Assert.Null(height.Warning.Value);
            height.Value.Value = "99";
            Assert.NotNull(height.Warning.Value);
            height.Value.Value = "";
            Assert.Null(height.Warning.Value);
            // With the field empty and not mandatory, the whole tree validates without errors.
            Assert.Empty(questionnaire.Root.Validate());
        }

        [Fact]
        public async Task FloatAndMandatoryValidation()
        {
            var questionnaire = await new QuestionnaireAdminPreparer().Prepare(Parameter(QuestionnaireType.Admin, new BasisFrage[]
            {
                Q<RaiAdminFrage>(9, "BB8", 3, muss: true), Q<RaiAdminFrage>(17, "AA10", 1, 5), Q<RaiAdminFrage>(18, "AA12", 1, 6, muss: true),
                Q<RaiAdminFrage>(24, "AA16", 1, 6),
            }));
            var text = questionnaire.Field<QuestionnaireTextInput>("BB8");
            var mandatoryFloat = questionnaire.Field<QuestionnaireFloatInput>("AA12");
            var count = questionnaire.Field<QuestionnaireIntInput>("AA10");

            // Before any input two fields fail: the mandatory BB8 is empty, and the mandatory
            // float AA12 reports an invalid-char error rather than an empty-field one; the
            // optional AA10 and AA16 pass while empty.
            Assert.Equal(2, questionnaire.Root.Validate().Count());
            Assert.Equal("questionnaire_general_FieldMustNotBeEmpty", text.Error.Value?.Key);
            Assert.Equal("questionnaire_general_FloatFieldContainsInvalidCharError", mandatoryFloat.Error.Value?.Key);

            // "1a" yields the no-value error first and the invalid-char error second.
            mandatoryFloat.Value.Value = "1a";
            Assert.Equal(new[] { "questionnaire_validation_novalue", "questionnaire_general_FloatFieldContainsInvalidCharError" },
                mandatoryFloat.Value.Validate().Select(e => e.Key));
            // A 15-digit integer part with a decimal is rejected as too long.
            mandatoryFloat.Value.Value = "123456789012345,5";
            Assert.Equal("questionnaire_general_FloatFieldTooLongError", mandatoryFloat.Error.Value?.Key);
            // An int field given "2.5" reports a single error, the no-value one, not a format
            // error.
            count.Value.Value = "2.5";
            Assert.Single(count.Validate());
            Assert.Equal("questionnaire_validation_novalue", count.Error.Value?.Key);

            // A negative value with a comma decimal is valid, and once every field is correct the
            // tree validates empty.
            mandatoryFloat.Value.Value = "-37,5";
            text.Value.Value = "Dr. Meier";
            count.Value.Value = "2";
            Assert.Empty(questionnaire.Root.Validate());
            Assert.Null(text.Error.Value);
        }

        [Fact]
        public async Task DiagnosticGroupShowsItsTextFieldOnlyForYes()
        {
            var questionnaire = await new QuestionnaireMhPreparer().Prepare(Parameter(QuestionnaireType.Mh, new BasisFrage[]
            {
                Q<RaiMhFrage>(360, "R1a", 4, inhalt: "0=Nein,1=Ja", icode: "CHR1a"), Q<RaiMhFrage>(361, "R1b", 3, icode: "CHR1b"),
            }, Answer<RaiAbklaerungMh>(360, "1")));
            // The stored answer "1" for R1a means R1b is shown from the start.
            var radio = questionnaire.Field<QuestionnaireRadioButton>("R1a");
            const string shown = "R1a:DiagnosticGroup R1a:RadioButton R1b:TextInput";

            Assert.Equal(shown, questionnaire.Shape());
            radio.Value.Value = "0";
            Assert.Equal("R1a:DiagnosticGroup R1a:RadioButton", questionnaire.Shape());
            radio.Value.Value = "1";
            // DeleteSelectionCommand clears the radio button to null; choosing 1 again brings R1b
            // back.
            radio.DeleteSelectionCommand.Execute(null);
            Assert.Null(radio.Value.Value);
            radio.Value.Value = "1";
            Assert.Equal(shown, questionnaire.Shape());
        }

        [Fact]
        public async Task VariableGroupFollowsO1()
        {
            var questionnaire = await new QuestionnaireMhPreparer().Prepare(Parameter(QuestionnaireType.Mh, new BasisFrage[]
            {
                Q<RaiMhFrage>(21, "B3", 4, inhalt: "1=Allein,2=Mit anderen", icode: "CHB3"),
                Q<RaiMhFrage>(340, "O1", 4, inhalt: "1=Einzelzimmer,2=Doppelzimmer,3=variabel", icode: "CHO1"),
                Q<RaiMhFrage>(341, "O2", 6, icode: "CHO3"), Q<RaiMhFrage>(342, "O2a", 3, icode: "iP1a"),
            }));
            var room = questionnaire.Field<QuestionnaireRadioButton>("O1");

            // O2 appears as a text output inside a VariableGroup; O2a is added only while O1 is 3.
            const string hidden = ":ChoiceGroup B3:RadioButton O1:RadioButton :VariableGroup O2:TextOutput";

            Assert.Equal(hidden, questionnaire.Shape());
            room.Value.Value = "3";
            Assert.Equal(hidden + " O2a:TextInput", questionnaire.Shape());
            room.Value.Value = "1";
            Assert.Equal(hidden, questionnaire.Shape());
        }

        [Fact]
        public void FactoryChoosesByTypeAndVersion()
        {
            var factory = new QuestionnairePreparerFactory(new QuestionnaireAdminPreparer(), new QuestionnaireAdminPreparerV3(), new QuestionnaireMdsPreparer(),
                new QuestionnaireMdsPreparerV3(), new QuestionnaireMhPreparer(), new QuestionnaireHwPreparer());

            Assert.IsType<QuestionnaireAdminPreparer>(factory.Get((QuestionnaireType.Admin, 2)));
            Assert.IsType<QuestionnaireAdminPreparerV3>(factory.Get((QuestionnaireType.Admin, 3)));
            // As far as tested, versions 0 and 2 choose the older Admin and Mds preparers and
            // versions 3 and 4 the V3 ones; Hw and Mh have one preparer each.
            Assert.IsType<QuestionnaireMdsPreparer>(factory.Get((QuestionnaireType.Mds, 0)));
            Assert.IsType<QuestionnaireMdsPreparerV3>(factory.Get((QuestionnaireType.Mds, 4)));
            Assert.IsType<QuestionnaireHwPreparer>(factory.Get((QuestionnaireType.Hw, 3)));
            Assert.IsType<QuestionnaireMhPreparer>(factory.Get((QuestionnaireType.Mh, 1)));
            // A type value outside the enum throws rather than returning a preparer.
            Assert.Throws<InvalidEnumArgumentException>(() => factory.Get(((QuestionnaireType)9, 2)));
        }
    }
}
