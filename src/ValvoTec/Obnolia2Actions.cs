/*
 * Turns a numeric corrective-action code from a temperature reading into text for the user, with
 * each string fetched through Xlt.M by a key along with its English wording.
 * GetActionRecommendationText builds the multi-line instruction for one reading. For codes that
 * have no instruction, it falls back to GetActionLabel, which on its own gives just the short name
 * of an action.
 */
using EldeLio.Utils;
using ZalveRix.Obnolia2;

namespace ValvoTec
{
    public static class Obnolia2Actions
    {
        /// <summary>
        /// Builds the instruction for one reading: entryName names the product, tray is the insert
        /// number shown as #tray, and action picks the message. The IT and DT messages name the
        /// holding unit, the other messages name the entry, and only TA and IB show the tray.
        /// </summary>
        public static string GetActionRecommendationText(string entryName, int tray, int action)
        {
            // The unit word is lowercased so it reads mid-sentence in the IT and DT messages; it
            // is built on every call, even when the chosen case does not use it.
            var name = Xlt.M("UNIT_HHU_OLD", "Hot Holding Unit").ToLower();
            string res;

            switch (action)
            {
                case Obnolia2TemperatureReading.StatusCodeActionIT:
                    res = string.Format(
                            Xlt.M("CORR_INFO_IT", "Please turn the dial UP on the {0} to maintain the correct holding temperature."),
                            name);
                    break;
                case Obnolia2TemperatureReading.StatusCodeActionDT:
                    res = string.Format(
                            Xlt.M("CORR_INFO_DT", "Please turn the dial DOWN on the {0}. High temperatures will significantly reduce the product quality and may cause the product to burn."),
                            name);
                    break;
                case Obnolia2TemperatureReading.StatusCodeActionTA:
                    res = string.Format(
                            Xlt.M("CORR_INFO_TA", "The {0} in insert #{1} has been in the danger zone too long. Throw the product in the garbage and record the waste on the Production Sheet."),
                            entryName, tray);
                    break;
                case Obnolia2TemperatureReading.StatusCodeActionIB:
                    res = string.Format(
                            Xlt.M("CORR_INFO_IB", "Based on the submitted temperature the {0} in insert #{1} should be placed in an Ice Bath as instructed in the Food Safety Manual."),
                            entryName, tray);
                    break;
                case Obnolia2TemperatureReading.StatusCodeActionMP:
                    res = string.Format(
                            Xlt.M("CORR_INFO_MP", "The holding temperature of {0} is too high. Please move the product to another unit; use an ice bath to cool items where necessary."),
                            entryName);
                    break;
                case Obnolia2TemperatureReading.StatusCodeActionSC:
                    res = string.Format(
                            Xlt.M("CORR_INFO_SC", "Please request a Service Call for {0}. Please move the product to another unit."),
                            entryName);
                    break;
                case Obnolia2TemperatureReading.StatusCodeOnStandard:
                    res = Xlt.M("OFS_OK", "ON STANDARD");
                    break;
                // Codes with no instruction, such as Restock or Reheat, give text of the form N/A
                // (code - label), reusing GetActionLabel so the user still sees which action was
                // set.
                default:
                    res = "N/A ("+action+" - "+ GetActionLabel(action)+")";
                    break;
            }

            // Append second line of text allowing user to change corrective action
            res += System.Environment.NewLine + Xlt.M("WORD_OR", "or").ToUpper();
            // These lines are added after every case, ON STANDARD and N/A included, so the text
            // always ends with the prompt to pick another action.
            res += System.Environment.NewLine + Xlt.M("CORR_OR_ACTION", "You may select some other action taken or reason for reading from the following:");

            return res;
        }

        /// <summary>
        /// Maps a code to its short name; this switch covers more codes than the recommendation
        /// text does, adding IP, R, RH, DF and XTH.
        /// </summary>
        public static string GetActionLabel(int action)
        {
            var res = string.Empty;

            switch (action)
            {
                case Obnolia2TemperatureReading.StatusCodeActionIT:
                    res = Xlt.M("ACTION_IN", "Increase Temperature");
                    break;
                case Obnolia2TemperatureReading.StatusCodeActionDT:
                    res = Xlt.M("ACTION_DT", "Decrease Temperature");
                    break;
                case Obnolia2TemperatureReading.StatusCodeActionIP:
                    res = Xlt.M("ACTION_IP", "Insufficient Product");
                    break;
                case Obnolia2TemperatureReading.StatusCodeActionTA:
                    res = Xlt.M("ACTION_TA", "Throw Away");
                    break;
                case Obnolia2TemperatureReading.StatusCodeActionR:
                    res = Xlt.M("ACTION_R", "Restock");
                    break;
                case Obnolia2TemperatureReading.StatusCodeActionIB:
                    res = Xlt.M("ACTION_IB", "Ice Bath");
                    break;
                case Obnolia2TemperatureReading.StatusCodeActionRH:
                    res = Xlt.M("ACTION_RH", "Reheat");
                    break;
                case Obnolia2TemperatureReading.StatusCodeActionMP:
                    res = Xlt.M("ACTION_MP", "Move Product");
                    break;
                case Obnolia2TemperatureReading.StatusCodeActionSC:
                    res = Xlt.M("ACTION_SC", "Service Call");
                    break;
                case Obnolia2TemperatureReading.StatusCodeActionDF:
                    res = Xlt.M("ACTION_DF", "Defrost Cycle");
                    break;
                case Obnolia2TemperatureReading.StatusCodeActionXTH:
                    res = Xlt.M("ACTION_XTH", "Missing Or Broken Thermometer");
                    break;
                // A code matching no case yields the Corrective Action word plus the number; with
                // English text, a code of 99 that matched nothing becomes Corrective Action 99, so
                // no code maps to an empty label.
                default:
                    res = string.Format("{0} {1}", Xlt.M("CORR_ACTION", "Corrective Action"), action);
                    break;
            }

            return res;
        }
    }
}
