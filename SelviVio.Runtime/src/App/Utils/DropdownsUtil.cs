/*
 * Extension helpers that fill TMP dropdowns, either with power-of-two numbers over a range of
 * exponents or with the names of an enum or enum-attribute type. Option lists for each type are
 * built once in nested static generic holders and reused on later calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PrinoNo.CoreLib.Runtime.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Runtime.Utils.UnityBased;
using PrinoNo.UILib.Runtime.Model.Utils;
using PrinoNo.EnumLib.Runtime.Model;
using PrinoNo.EnumLib.Runtime.Model.EnumAttributes;
using TMPro;
using UnityEngine;

namespace SelviVio.Runtime.App.Utils
{
    public static class DropdownsUtil
    {
        /// <summary>
        /// The dropdown's own options list is cleared and refilled with one option per step,
        /// labelled 2^power. Powers must stay within 0..30 for the shift to give a positive int.
        /// The selected index comes from GetDropdownValue.
        /// </summary>
        public static void InitPowerOfTwo(this TMP_Dropdown dropdown, int powerBegin, int powerEnd, int powerValue)
        {
            var options = dropdown.options;
            var steps = MathUtil.GetStepsNum(powerBegin, powerEnd);
            var value = GetDropdownValue(powerBegin, powerEnd, powerValue);

            options.Clear();

            for (var i = 0; i < steps; i++)
            {
                var power = MathUtil.GetValue(powerBegin, powerEnd, i);
                var number = 1 << power;
                var text = StringUtil.GetText(number);
                var option = UIUtil.GetDropdownOption(text);

                options.Add(option);
            }

            UIUtil.UpdateDropdownValue(dropdown, value);
        }

        public static void InitWith<T>(this TMP_Dropdown dropdown, int value = 0) where T : BaseEnumAttribute, new()
        {
            var options = EnumAttributeData<T>.Options;

            UIUtil.SetDropdownOptions(dropdown, options, value);
        }

        public static void InitWith<T>(this TMP_Dropdown dropdown, T value) where T : Enum
        {
            var values = EnumData<T>.Values;
            // A value not in the list gives -1, which is raised to the first option.
            var index = values.IndexOf(value);
            index = Mathf.Max(0, index);
            var options = EnumData<T>.Options;

            UIUtil.SetDropdownOptions(dropdown, options, index);
        }

        /// <summary>
        /// Clamps the wanted power into the range, then turns it into a step index. With begin 4,
        /// end 8 and step 1, powerValue 10 clamps to 8 and gives index 4, labelled 256.
        /// </summary>
        private static int GetDropdownValue(int powerBegin, int powerEnd, int powerValue)
        {
            var powerMin = Mathf.Min(powerBegin, powerEnd);
            var powerMax = Mathf.Max(powerBegin, powerEnd);
            var step = MathUtil.GetStep(powerBegin, powerEnd);
            var powerClamped = Mathf.Clamp(powerValue, powerMin, powerMax);

            return (powerClamped - powerBegin) / step;
        }

        private static List<TMP_Dropdown.OptionData> CreateFrom(IEnumerable<string> names)
        {
            return names.Select(UIUtil.FuncDropdownOption).ToList();
        }

        /// <summary>
        /// Options is built on first use for each T and shared by every dropdown using that T.
        /// </summary>
        private static class EnumAttributeData<T> where T : BaseEnumAttribute, new()
        {
            public static readonly List<TMP_Dropdown.OptionData> Options = CreateFrom(EnumModel.GetEnumNames<T>());
        }

        private static class EnumData<T> where T : Enum
        {
            public static readonly List<TMP_Dropdown.OptionData> Options = CreateFrom(EnumUtil.GetNames<T>());
            public static readonly List<T> Values = EnumUtil.GetValues<T>();
        }
    }
}
