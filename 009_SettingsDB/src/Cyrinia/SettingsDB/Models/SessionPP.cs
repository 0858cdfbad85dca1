/*
 * Turns a session model's material slot assignments into per-session extruder entries, split into
 * a plastic list and a composite list, and gives them running slot numbers. The constructor first
 * gathers the session's slot models, drops nulls and entries that the slot-index comparer treats
 * as equal, and numbers what is left in list order. It then points each role property at the entry
 * whose slot number matches the session's slot for that role, so the lists must be filled before
 * the role lookups run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Cyrinia.LM.Enums;
using Cyrinia.SettingsDB.Settings;
using Cyrinia.SettingsDB.Settings.PrintSettings;

namespace Cyrinia.SettingsDB.Models
{
    public class SessionPP : ISessionPP
    {
        /// <summary>
        /// The constructor gives each composite entry two consecutive slot numbers from the same
        /// counter that the plastic entries use.
        /// </summary>
        public virtual List<ISEMPPComposite> CurrentSessionCSEMs { get; protected set; }
        public virtual List<ISEMPPPlastic> CurrentSessionPSEMs { get; protected set; }

        public Edition Edition { get; private set; }
        public PrinterSettings Printer { get; private set; }

        public ISEMPPPlastic Inset0Slot { get; private set; }
        public ISEMPPPlastic InsetPlasticSlot { get; private set; }
        public ISEMPPPlastic InfillSolidSlot { get; private set; }
        public ISEMPPPlastic InfillPlasticCellularSlot { get; private set; }
        public ISEMPPPlastic SupportSlot { get; private set; }
        public ISEMPPPlastic InterfaceSupportSlot { get; private set; }
        public ISEMPPPlastic BrimSlot { get; private set; }
        public ISEMPPPlastic SkirtSlot { get; private set; }
        public ISEMPPComposite InsetFiberSlot { get; private set; }
        public ISEMPPComposite InfillFiberSlot { get; private set; }

        public SessionPP(ISessionModel session, Edition edition)
        {
            Printer = session.Printer;
            Edition = edition;

            // Nulls are removed before Distinct, so the comparer never receives a null. Entries
            // the comparer calls equal, such as the repeated infill solid slot, keep only their
            // first occurrence, so this list order decides the numbering.
            var slotDefinitions = new List<ISEMModel>
            {
                session.Inset0Slot,
                session.InsetPlasticSlot,
                session.InfillSolidSlot,
                session.InfillSolidSlot,
                session.InfillPlasticCellularSlot,
                session.SupportSlot,
                session.InterfaceSupportSlot,
                session.BrimSlot,
                session.SkirtSlot,
                session.InsetFiberSlot,
                session.InfillFiberSlot
            }.Where(e => e != null).Distinct(SEMModel.SlotIndexComparer).ToList();

            CurrentSessionCSEMs = new List<ISEMPPComposite>();
            CurrentSessionPSEMs = new List<ISEMPPPlastic>();

            // The counter is shared by both branches. For plastic, composite, plastic in that
            // order, the entries get 0, then 1 and 2, then 3.
            int nextSlot = 0;
            foreach (var current in slotDefinitions)
            {
                if (current.Extruder is ExtruderPSettings)
                {
                    CurrentSessionPSEMs.Add(new SEMPPPlastic(current, nextSlot++));
                }
                else if (current.Extruder is ExtruderCSettings)
                {
					// C# evaluates arguments left to right, so the first slot argument is the
					// lower of the two consecutive numbers.
					CurrentSessionCSEMs.Add(new SEMPPComposite(current, nextSlot++, nextSlot++));
                }
                else
                {
                    // Any extruder settings type other than the plastic and composite ones stops
                    // construction here.
                    throw new Exception("Unknown extruder type!");
                }
            }

            // Each role lookup uses Single, which throws if no entry or more than one entry
            // carries the session slot's number. Plastic roles search only the plastic list.
            if (session.Inset0Slot != null)
            {
                Inset0Slot = CurrentSessionPSEMs.Single(e => e.SlotNumber == session.Inset0Slot.SlotNumber);
            }
            if (session.InsetPlasticSlot != null)
            {
                InsetPlasticSlot = CurrentSessionPSEMs.Single(e => e.SlotNumber == session.InsetPlasticSlot.SlotNumber);
            }
            if (session.InfillSolidSlot != null)
            {
                InfillSolidSlot = CurrentSessionPSEMs.Single(e => e.SlotNumber == session.InfillSolidSlot.SlotNumber);
            }
            if (session.InfillPlasticCellularSlot != null)
            {
                InfillPlasticCellularSlot = CurrentSessionPSEMs.Single(e => e.SlotNumber == session.InfillPlasticCellularSlot.SlotNumber);
            }
            if (session.SupportSlot != null)
            {
                SupportSlot = CurrentSessionPSEMs.Single(e => e.SlotNumber == session.SupportSlot.SlotNumber);
            }
            if (session.InterfaceSupportSlot != null)
            {
                InterfaceSupportSlot = CurrentSessionPSEMs.Single(e => e.SlotNumber == session.InterfaceSupportSlot.SlotNumber);
            }
            if (session.BrimSlot != null)
            {
                BrimSlot = CurrentSessionPSEMs.Single(e => e.SlotNumber == session.BrimSlot.SlotNumber);
            }
            if (session.SkirtSlot != null)
            {
                SkirtSlot = CurrentSessionPSEMs.Single(e => e.SlotNumber == session.SkirtSlot.SlotNumber);
            }
            if (session.InsetFiberSlot != null)
            {
                // A composite entry covers two numbers, so the match tests whether its slot
                // numbers contain the session slot's number instead of testing equality.
                InsetFiberSlot = CurrentSessionCSEMs.Single(e => e.SlotNumbers.Contains(session.InsetFiberSlot.SlotNumber));
            }
            if (session.InfillFiberSlot != null)
            {
                InfillFiberSlot = CurrentSessionCSEMs.Single(e => e.SlotNumbers.Contains(session.InfillFiberSlot.SlotNumber));
            }
        }

        /// <summary>
        /// Leaves every property unset, including both lists, which stay null. Only derived types
        /// can call it.
        /// </summary>
        protected SessionPP()
        { }
    }
}
