/*
 * Turns a fragment annotation string such as "y7(2+)" into a compact metadata key on a
 * FragmentIon. annotateFragmentIon runs the private parsers in a fixed order: ion type from the
 * first character, then fragment number, charge and loss type. It combines them into a meta id and
 * interns that id in static dictionaries on FragmentIon that every instance shares. Each distinct
 * combination therefore gets one FragmentMeta with a numeric key. Parse failures mark the fragment
 * Invalid, bump a shared counter and log each distinct bad annotation once.
 */
using System;
using System.Linq;
using Genesis.TransferObjects;
using FragLib.TransferObjects;
using ProteomicsTools.Molecule;
using ProteomicsTools.TransferObjects.BasicObjects;
using FragmentIon = Genesis.TransferObjects.FragmentIon;

namespace DataLayer.MaxQuantDAO
{
    public class AnnotateFragmentIons
    {
        #region data
        private bool abortProcess = false;
        #endregion

        /// <summary>
        /// assignIonType must run first because it is the first step that can set f.Invalid. The
        /// number and loss parsers check that flag and fall back to 0 and NONE, so an invalid
        /// fragment still gets a meta for UNKNOWN type, position 0, no loss and the parsed charge.
        /// </summary>
        public void annotateFragmentIon(FragmentIon f, Precursor p, string seAnnotation)
        {
            IonTypes ionType = this.assignIonType(f, p, seAnnotation);
            ushort fNumber = this.assignFragmentNumber(f, p, seAnnotation);
            byte charge = this.fetchCharge(f, seAnnotation);
            LossType lossType = this.assignLossType(f, p, seAnnotation); 
            // Fragments that agree on type name, position, charge and loss delta mass produce the
            // same id and so share one FragmentMeta.
            string metaId = FragmentMeta.getFragmentMetaId(ionType.ToString(), fNumber.ToString(),
                (int)charge, lossType.DeltaMass);


            try
            {
                FragmentMeta fm;
                if (!FragmentIon.fragmentMetaDictionary.TryGetValue(metaId, out fm))
                {

                    fm = new FragmentMeta();
                    // The shared counter is incremented before use, so each new meta takes the
                    // next counter value as its MetaKey, and fragmentMetaLookup maps that key back
                    // to the meta.
                    FragmentIon.MetaCounter++;

                    fm.Type = ionType;
                    fm.LossType = lossType;
                    fm.Charge = charge;
                    fm.Position = fNumber;
                    fm.Id = metaId;
                    fm.MetaKey = FragmentIon.MetaCounter;

                    FragmentIon.fragmentMetaDictionary.Add(metaId, fm);
                    FragmentIon.fragmentMetaLookup[FragmentIon.MetaCounter] = fm;
                    // Loss-type labels get their own numbering, assigned only the first time a
                    // label is seen.
                    if (!FragmentIon.lossTypeLookup.ContainsKey(fm.LossType.Label))
                    {
                        FragmentIon.lossTypeCounter++;
                        FragmentIon.lossTypeLookup[fm.LossType.Label] = FragmentIon.lossTypeCounter;
                    }


                }


                f.MetaKey = fm.MetaKey;
            }
            catch (Exception e)
            {
                // On an exception the fragment's MetaKey is left unchanged, and the trace goes to
                // the message channel of the precursor's grandparent.
                MessageLoggerNS.MessageLogger.getInstance().logLine(e.StackTrace,
                        MessageLoggerNS.ErrorLevel.ERROR1,
                        MessageLoggerNS.MessageType.FLOW,
                        e,
                        p.getParent().getParent().getMessageChannel());
            }

        }

        private IonTypes assignIonType(FragmentIon f, Precursor p, string seAnnotation)
        {
            // The first character is parsed case-insensitively as an IonTypes name; "y7(2+)"
            // yields "y".
            string type = seAnnotation[0].ToString();

            IonTypes ionType;

            if (Enum.TryParse<IonTypes>(type, true, out ionType))
            {
                return ionType;

            }
            else
            {
                f.Invalid = true;
                FragmentIon.invalidFragmentIonTypeCount++;
                // unsupportedFragmentType remembers annotations already reported, so each distinct
                // bad string is logged once while invalidFragmentIonTypeCount counts every
                // occurrence.
                if (!FragmentIon.unsupportedFragmentType.Contains(seAnnotation))
                {
                    FragmentIon.unsupportedFragmentType.Add(seAnnotation);
                    MessageLoggerNS.MessageLogger.getInstance().logLine("Unsupported fragment type (ion type): " + seAnnotation,
                                                                        MessageLoggerNS.ErrorLevel.WARNING2,
                                                                        MessageLoggerNS.MessageType.FLOW,
                                                                        null,
                                                                        p.getMessageChannel());
                }
                return IonTypes.UNKNOWN;
            }
        }


        private ushort assignFragmentNumber(FragmentIon f, Precursor p, string seAnnotation)
        {
            if (!f.Invalid)
            {
                ushort fragNum = 0;

                // s[0] is the annotation up to the first '-', '(' or '*', and dropping its type
                // character leaves the digits. For "y7(2+)", s[0] is "y7" and Substring(1, 1)
                // gives "7". If parsing fails, fragNum is 0.
                string[] s = seAnnotation.Split('-', '(', '*');

                if (!ushort.TryParse(seAnnotation.Substring(1, s[0].Length - 1), out fragNum))
                {
                    f.Invalid = true;
                    FragmentIon.invalidFragmentIonTypeCount++;
                    if (!FragmentIon.unsupportedFragmentType.Contains(seAnnotation))
                    {
                        FragmentIon.unsupportedFragmentType.Add(seAnnotation);
                        MessageLoggerNS.MessageLogger.getInstance().logLine("Unsupported fragment type (fragment number): " + seAnnotation,
                                                                            MessageLoggerNS.ErrorLevel.WARNING2,
                                                                            MessageLoggerNS.MessageType.FLOW,
                                                                            null,
                                                                            p.getMessageChannel());
                    }

                }

                return fragNum;

            }
            return 0;
        }
        //assumption: each nl is cleavage of a single bond. there can be multiples.
        private LossType assignLossType(FragmentIon f, Precursor p, string seAnnotation)
        {


            if (!f.Invalid)
            {
                // A named loss is looked for only when there is exactly one '-'. The text after
                // it, up to '(', is parsed case-sensitively as a CommonLossTypes name. With no
                // match, or with zero or several dashes, nlType stays 0.
                string[] s = seAnnotation.Split('-');
                CommonLossTypes nlType = 0;
                if (s.Length == 2)
                {
                    Enum.TryParse(s[1].Split('(')[0], out nlType);
                }
                // A '*' overrides any named loss: the loss type is built from the precursor's
                // modification-specific loss id.
                if (seAnnotation.Contains('*'))
                {
                    Console.Write("");
                    string id = p.getModSpecificNeutralLossTypeClppIdString(true);

                    return CommonFragmentLossTypesFactory.getInstance().getNewLossType(id);
                }
                else
                {

                    return CommonFragmentLossTypesFactory.getInstance().getCommonLossType((CommonLossTypes)nlType);

                }


            }
            return CommonFragmentLossTypesFactory.getInstance().getCommonLossType(CommonLossTypes.NONE);

        }


        /// <summary>
        /// Maps two specific loss id strings to NL98 and NL203. Any other id is logged once per
        /// annotation, counted, marks the fragment Invalid and yields NONE.
        /// </summary>
        private CommonLossTypes assignModSpecificNeutralLossType(string lossClppid, FragmentIon f, Precursor p, string seAnnotation)
        {
            if (lossClppid.Equals("+H3+O4+P"))
            {
                return CommonLossTypes.NL98;

            }
            else if (lossClppid.Equals("+C8+H13+N+O5"))
            {
                return CommonLossTypes.NL203;

            }
            else
            {
                if (!FragmentIon.unsupportedFragmentType.Contains(seAnnotation))
                {
                    FragmentIon.unsupportedFragmentType.Add(seAnnotation);
                    MessageLoggerNS.MessageLogger.getInstance().logLine("Unsupported fragment type (loss type): " + seAnnotation,
                                                                        MessageLoggerNS.ErrorLevel.WARNING2,
                                                                        MessageLoggerNS.MessageType.FLOW,
                                                                        null,
                                                                        p.getMessageChannel());
                }
                FragmentIon.invalidFragmentIonTypeCount++;
                f.Invalid = true;
                return CommonLossTypes.NONE;
            }
        }

        private byte fetchCharge(FragmentIon f, string seAnnotation)
        {
            byte charge = 1;
            // Charge defaults to 1 and is read as the single digit just before the first '+'. In
            // "y7(2+)" the '+' is at index 4, so '2' is read. A non-digit there makes byte.Parse
            // throw, and since this runs outside annotateFragmentIon's try block, the exception
            // reaches its caller.
            int pos = seAnnotation.IndexOf('+');
            if (pos > 0)
            {
                charge = byte.Parse(seAnnotation[pos - 1].ToString());
            }

            return charge;
        }



    }
}
