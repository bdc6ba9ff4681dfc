/*
 * Edits the filter condition of an apply-deposits task on a web applet page. The condition is an
 * ApplyDepositsRunTaskCondition kept in applet state, and it is copied to and from an
 * IApplyDepositsRun component that backs the page controls. Setting TaskConfig deserializes XML
 * into that state, and InitialLoad then pushes the stored condition into the component, turning
 * the saved bill type key back into a bill type name. OnValidate looks up each filled-in filter in
 * a fixed order and stops at the first that is not found; only fully valid input is copied back
 * into state. SetDefaultValues must have registered the component under its ID before any of these
 * copies can work.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Serialization;

using Welririx.Collections;
using Welririx.Core;
using Welririx.Core.Business;
using Welririx.Core.BatchProcessing;
using Welririx.UI.Web;
using Welririx.UI.Web.Controls;
using Welririx.UI.Web.Events;

namespace Welririx.Billing
{
    public class ApplyDepositsRunTaskManagerApplet : ContainedVisualApplet, ICalendarBasedTaskApplet, ITaskApplet
    {
		private string m_APPLYDEPOSITSTASKCONDITIONAscx = "ApplyDepositsRunTaskManager.ascx";
		/// <summary>
		/// Working copy of the task condition. Most methods reload it from applet state before use,
		/// so state, not this field, holds the current value between requests.
		/// </summary>
		private ApplyDepositsRunTaskCondition m_ApplyDepositsRunConfig = null;
		/// <summary>
		/// Message ID for an unknown bill type; ValidateBillType passes it to ShowErrorMessage. The
		/// other validators pass literal IDs instead of these fields.
		/// </summary>
		public string m_INVALIDBillType = "INVALIDBillType";
		public string m_INVALIDBILLINGCyle = "InvalidBillingCyle";
		public string m_INVALIDBILLINGACCOUNTArea = "InvalidBillingAccountArea";
		public string m_INVALIDBILLINGACCOUNTClass = "InvalidBillingAccountClass";
		public string m_INVALIDBILLINGACCOUNTGroup = "InvalidBillingAccountGroup";
		public string m_INVALIDBILLINGACCOUNTSubGroup = "InvalidBillingAccountSubGroup";

        /// <summary>
        /// Codes for the error Results this applet creates itself, kept apart from the validation
        /// codes in the CONSTANTS region.
        /// </summary>
        private struct AppletResultCodes
        {
            public const long NULLComponent = 0;
            public const long NOTFOUNDControl = 1;
            public const long FAILEDLoad = 2;
        }

        #region Component Monikers
        /// <summary>
        /// Monikers passed to NewComponent or CallChildApplet to create the business objects and
        /// the bill type lookup popup.
        /// </summary>
        private const string m_BILLTYPEPOPUPAPPLETMoniker = "Welririx.Billing.TransactionLookupBillTypePopupApplet";
        private const string m_BILLTYPEMoniker = "Welririx.Billing.BillType";
        private const string m_BILLTYPESMoniker = "Welririx.Billing.BillTypeCollection";
        private const string m_BILLINGCYCLEMoniker = "Welririx.Billing.Cycle";
        private const string m_APPLYDEPOSITSRUNMoniker = "Welririx.Billing.ApplyDepositsRun";
        private const string m_ACCOUNTGROUPMoniker = "Welririx.Billing.AccountGroup";
        private const string m_SUBGROUPMoniker = "Welririx.Billing.SubGroup";
        private const string m_ACCOUNTAREAMoniker = "Welririx.Billing.Area";
        private const string m_ACCOUNTCLASSMoniker = "Welririx.Billing.Class";

        #endregion Component Monikers

        #region W Controls
        /// <summary>
        /// Control IDs; the bill type edit box ID is decorated with GetDecoratedName before it is
        /// used as a focus target.
        /// </summary>
        private const string m_APPLYDEPOSITSTODropDown = "ddApplyDepositsTo";
        private const string m_BILLTYPEEditBox = "ebBillType";
        private const string m_ACCOUNTAREAEditBox = "ebAccountArea";
        private const string m_ACCOUNTCLASSEditBox = "ebAccountClass";
        private const string m_GROUPEditBox = "ebGroup";
        private const string m_SUBGROUPEditBox = "ebSubGroup";
        private const string m_CYCLEEditBox = "ebBillingCycle";
        #endregion W Controls

        #region StateValuesVariables
        /// <summary>
        /// State key for the task condition. TaskConfig, the Get/Set control value methods and
        /// CleanUpStateSettings all use this key.
        /// </summary>
        private const string m_SVAPPLYDEPOSITSRUNTASKCONDITION = "ApplyDepositsRunTaskCondition";
        #endregion StateValuesVariables

        #region Components

        /// <summary>
        /// ID under which the IApplyDepositsRun component is stored in CompList; every later lookup
        /// uses GetByID with this ID.
        /// </summary>
        private const string m_APPLYDEPOSITSRUN = "ApplyDepositsRun";

        #endregion Components

        #region CONSTANTS
        /// <summary>
        /// Codes for the Information results that ShowErrorMessage adds when a filter code is not
        /// found, one per filter kind.
        /// </summary>
        private const int iInvalidGroup = 100;
        private const int iInvalidSubgroup = 200;
        private const int iInvalidBillingCycle = 300;
        private const int iInvalidAccountArea = 400;
        private const int iInvalidAccountClass = 500;
        private const int iInvalidBillType = 600;
        #endregion CONSTANTS

        /// <summary>
        /// The page is the ascx named above, resolved under the applet's PagePath.
        /// </summary>
        protected override string PageUrl => PagePath + "/" + m_APPLYDEPOSITSTASKCONDITIONAscx;

        /// <summary>
        /// XML form of the task condition, used to move it between the task scheduler and this
        /// applet's state.
        /// </summary>
        public string TaskConfig //ICalendarBasedTaskApplet
        {
            get
            {
                // The serializer is built for the condition type on every get and set.
                XmlSerializer serializer = new XmlSerializer(typeof(ApplyDepositsRunTaskCondition));
                System.Text.StringBuilder sb = new System.Text.StringBuilder();
                StringWriter writer = new StringWriter(sb);
                Result res = Result.Success;

                // Refreshes the field from state. A missing state value gives a failed result and
                // a null field, so the getter returns an empty string.
                res = GetApplyDepositsRunStateValue(m_SVAPPLYDEPOSITSRUNTASKCONDITION, out m_ApplyDepositsRunConfig);

                if (res.IsSuccess && (m_ApplyDepositsRunConfig != null))
                {
                    serializer.Serialize(writer, m_ApplyDepositsRunConfig);
                }
                // The StringBuilder only receives text if serialization ran, so a missing
                // condition comes back as an empty string rather than an exception.
                return sb.ToString();
            }
            // Expects a non-null value, since Length is read directly. An empty string leaves the
            // field as it was, and whatever it holds, even null, is still saved to state.
            set
            {
                XmlSerializer serializer = new XmlSerializer(typeof(ApplyDepositsRunTaskCondition));
                StringReader reader = null;

                if (value.Length > 0)
                {
                    reader = new StringReader(value);
                    XmlReaderSettings settings = new XmlReaderSettings();
                    // DTD processing is prohibited and no resolver is set, so the XML cannot pull
                    // in external entities or documents while it is deserialized.
                    settings.DtdProcessing = DtdProcessing.Prohibit;
                    settings.XmlResolver = null;
                    m_ApplyDepositsRunConfig = (ApplyDepositsRunTaskCondition)serializer.Deserialize(XmlReader.Create(reader, settings));
                }
                // Saving to state is what makes the condition visible to InitialLoad and the other
                // methods, which all reload from state.
                SaveStateValue(m_SVAPPLYDEPOSITSRUNTASKCONDITION, m_ApplyDepositsRunConfig);
            }
        }

        /// <summary>
        /// Name of the ascx page that edits this task's condition; the same file name PageUrl
        /// builds on.
        /// </summary>
        public string TaskConfigPageName  //ICalendarBasedTaskApplet
        {
            get { return m_APPLYDEPOSITSTASKCONDITIONAscx; }
        }

        /// <summary>
        /// The base defaults run first; the component is registered only if they succeed. If
        /// NewComponent yields null, nothing is added, and later lookups report a NULLComponent
        /// error.
        /// </summary>
        protected override Result SetDefaultValues()
        {
            Result res = Result.Success;

            res += base.SetDefaultValues();
            if (res.IsSuccess)
            {
                IApplyDepositsRun objApplyDepositsRun = NewComponent(m_APPLYDEPOSITSRUNMoniker, this.CurrentUser) as IApplyDepositsRun;
                if (objApplyDepositsRun != null)
                {
                    // Registration under m_APPLYDEPOSITSRUN is what lets CompList.GetByID find the
                    // component in every other method.
                    this.CompList.Add(objApplyDepositsRun, m_APPLYDEPOSITSRUN);
                }
            }

            return res;
        }

        /// <summary>
        /// Removes the stored condition along with the base state, so a later TaskConfig getter
        /// returns an empty string.
        /// </summary>
        protected override void CleanUpStateSettings()
        {
            base.CleanUpStateSettings();
            // Clearing only after the base cleanup leaves the base class's own state handling
            // unchanged.
            this.ClearStateValue(m_SVAPPLYDEPOSITSRUNTASKCONDITION);
        }

        /// <summary>
        /// Entry point for a plain task applet; uses task key 1 and otherwise behaves like the
        /// calendar overload.
        /// </summary>
        public Result InitViewEx(object p_Key, string p_Id, string p_sConfig ) // ITaskApplet
        {
            return InitViewEx(p_Key, p_Id, p_sConfig, 1);
        }

        /// <summary>
        /// Forwards to the five-argument InitViewEx, with null as the last argument.
        /// </summary>
        public Result InitViewEx(object p_Key, string p_Id, string p_sConfig, int taskKey) // ICalendarBasedTaskApplet
        {
            return InitViewEx(p_Key, p_Id, p_sConfig, taskKey, null);
        }

        /// <summary>
        /// Fills the component only when a condition has already been set, for example through
        /// TaskConfig. A new task with no condition keeps the component's own defaults.
        /// </summary>
        protected override Result InitialLoad()
        {
            Result res = Result.Success;

            if (this.m_ApplyDepositsRunConfig != null)
            {
                res += SetControlValues();
            }

            return res;
        }
       
        /// <summary>
        /// Validation and saving are chained: the condition is written back only when every filter
        /// passed and no error result came back. Invalid input returns the lookup's result without
        /// touching state.
        /// </summary>
        public override Result OnValidate()
        {
            Result res = Result.Success;

            bool bIsValidInput = NullDefault.BoolDefault;

            res += ValidateApplyDepositsRun(out bIsValidInput);

            if (res.IsSuccess)
            {
                if (bIsValidInput)
                {
                    // Assignment, not +=, replaces the accumulated result; it was a success to
                    // reach this point, so nothing is lost.
                    res = GetControlValues();
                }
            }
            return res;
        }
        #region W EVENTS
        /// <summary>
        /// Opens the bill type lookup popup, seeded with the bill type text currently in the
        /// component. The popup's answer comes back through OnBillTypePopupClose.
        /// </summary>
        public Result OnClickBillTypePopup()
        {
            Result res = Result.Success;

            IApplyDepositsRun objApplyDepositsRun = this.CompList.GetByID(m_APPLYDEPOSITSRUN) as IApplyDepositsRun;

            if (objApplyDepositsRun != null)
            {
                // res is still Success here, so this check always passes.
                if (res.IsSuccess)
                {
                    res += this.CallChildApplet(m_BILLTYPEPOPUPAPPLETMoniker, new EventDelegate(OnBillTypePopupClose)
                        , ((IBillTypeBase)objApplyDepositsRun.BillType).BillType);
                }

            }
            else
            {
                res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null Component ApplyDepostsRun in OnClickBillTypePopup().");
            }

            return res;
        }

        /// <summary>
        /// Callback for the bill type popup. Only the first argument is read, and it must be a
        /// GridState. A null or empty argument list, or a grid with no selected row, returns
        /// success without changing anything.
        /// </summary>
        public Result OnBillTypePopupClose(params object[] p_arrBillType)
        {

            Result res = Result.Success;
            if (p_arrBillType != null && p_arrBillType.Length > 0)
            {
                // A first argument that is not a GridState becomes null here and is reported as
                // NOTFOUNDControl.
                GridState gsBillType = p_arrBillType[0] as GridState;

                if (gsBillType != null)
                {
                    if (gsBillType.SelectedRows.Count > 0)
                    {
                        // Only the first selected row is used. Both the bill type name and its key
                        // are copied, so the key does not have to be looked up again during
                        // validation.
                        IApplyDepositsRun objApplyDepositsRun = this.CompList.GetByID(m_APPLYDEPOSITSRUN) as IApplyDepositsRun;
                        if (objApplyDepositsRun != null)
                        {
                            ((IBillTypeBase)objApplyDepositsRun.BillType).BillType = Converter.CastToString(gsBillType.SelectedRows[0].Cells.GetByInternalColumnID("BillType").Value);
                            ((IBillTypeBase)objApplyDepositsRun.BillType).BillTypeKey = Converter.CastToInt(gsBillType.SelectedRows[0].Cells.GetByInternalColumnID("BillTypeKey").Value);

                            // Focus is moved back to the bill type edit box only after the values
                            // are set.
                            if (res.IsSuccess)
                            {
                                //Sets focus to the bill type edit box
                                res += this.Page.AddCommand(new CmdSetFocus(this.GetDecoratedName(m_BILLTYPEEditBox)));
                            }
                        }
                        else
                        {
                            res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, " Null component ApplyDepositsRun in OnBillTypePopupClose().");
                        }
                    }
                }
                else
                {
                    res += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "GridState NOT FOUND in OnBillTypePopupClose.");
                }
            }

            return res;
        }
        #endregion W EVENTS

        /// <summary>
        /// Reads the stored condition under the given key. A missing value yields a NOTFOUNDControl
        /// error and a null output; a value of another type fails the cast and throws.
        /// </summary>
        private Result GetApplyDepositsRunStateValue(string p_sValueType, out ApplyDepositsRunTaskCondition p_objStateValue)
        {

            Result res = Result.Success;
            ApplyDepositsRunTaskCondition objStateValue = null;

            object objTemp = this.GetStateValue(p_sValueType);

            if (objTemp != null)
            {
                // Direct cast: the state slot is only written with ApplyDepositsRunTaskCondition
                // objects by this class.
                objStateValue = (ApplyDepositsRunTaskCondition)objTemp;
            }
            else
            {
                res += new Result(this, AppletResultCodes.NOTFOUNDControl, ResultSeverity.Error, "StateValue NOT FOUND in GetApplyDepositsRunStateValue.");
            }

            p_objStateValue = objStateValue;
            return res;
        }

        /// <summary>
        /// Resets the current condition to fixed defaults: run key 1, Bill as the target, bill type
        /// key 1, blank filter codes, not processing. Then it saves to state. Fails with
        /// NULLComponent if no condition is loaded.
        /// </summary>
        private Result SetApplyDepositsRunTaskCondition()
        {

            Result res = Result.Success;

            if (this.m_ApplyDepositsRunConfig != null)
            {
                this.m_ApplyDepositsRunConfig.DepositRunKey = 1;
                this.m_ApplyDepositsRunConfig.ApplicationTarget = Converter.CastToInt(ApplyDepositsTarget.Bill);
                // Bill type key 1 is a value GetBillType does not look up, so after this reset no
                // bill type name is shown.
                this.m_ApplyDepositsRunConfig.BillType = 1;
                this.m_ApplyDepositsRunConfig.BillingCycle = NullDefault.StringDefault;
                this.m_ApplyDepositsRunConfig.AccountArea = NullDefault.StringDefault;
                this.m_ApplyDepositsRunConfig.AccountClass = NullDefault.StringDefault;
                this.m_ApplyDepositsRunConfig.Group = NullDefault.StringDefault;
                this.m_ApplyDepositsRunConfig.SubGroup = NullDefault.StringDefault;
                this.m_ApplyDepositsRunConfig.IsProcessing = false;

                SaveStateValue(m_SVAPPLYDEPOSITSRUNTASKCONDITION, m_ApplyDepositsRunConfig);
            }
            else
            {
                res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "ApplyDepositsRunConfig is NULL in SetApplyDepositsRunTaskCondition().");
            }

            return res;
        }

        /// <summary>
        /// Copies the stored condition into the component so that the controls show it. Each later
        /// copy runs only while res is still successful, so a failed bill type lookup leaves the
        /// remaining codes unset.
        /// </summary>
        private Result SetControlValues()
        {
            Result res = Result.Success;
         

                // Reloads from state instead of trusting the field, so the values shown are the
                // ones last saved.
                res = GetApplyDepositsRunStateValue(m_SVAPPLYDEPOSITSRUNTASKCONDITION, out m_ApplyDepositsRunConfig);

                if (res.IsSuccess && m_ApplyDepositsRunConfig != null)
                {
                    IApplyDepositsRun objApplyDepositsRun = this.CompList.GetByID(m_APPLYDEPOSITSRUN) as IApplyDepositsRun;

                    if (objApplyDepositsRun != null)
                    {                        
                        // The target is stored as an int in the condition and cast back to the
                        // ApplyDepositsTarget enum.
                        objApplyDepositsRun.ApplicationTarget = (ApplyDepositsTarget)m_ApplyDepositsRunConfig.ApplicationTarget;

                        string sBillType;
                        // The condition keeps only the bill type key; it is turned back into the
                        // display name here. The component's BillTypeKey is not set;
                        // ValidateBillType fills it from the name when the page is next validated.
                        res += GetBillType(m_ApplyDepositsRunConfig.BillType, out sBillType);
                        if (res.IsSuccess)
                        {
                            // A blank or default name, such as the one GetBillType returns for key
                            // 1, leaves the component's bill type as it was.
                            if (sBillType != null && !sBillType.Trim().Equals(NullDefault.StringDefault))
                            {
                                ((IBillTypeBase)objApplyDepositsRun.BillType).BillType = sBillType;
                            }
                        }

                        if (res.IsSuccess)
                        {
                            // Each filter code is copied only when it is non-null and not blank
                            // after trimming, so empty codes in the condition never overwrite the
                            // component's values.
                            if (m_ApplyDepositsRunConfig.BillingCycle != null && !m_ApplyDepositsRunConfig.BillingCycle.Trim().Equals(NullDefault.StringDefault))
                            {
                                objApplyDepositsRun.BillingCycle.Code = m_ApplyDepositsRunConfig.BillingCycle;
                            }
                        }

                        if (res.IsSuccess)
                        {
                            if (m_ApplyDepositsRunConfig.AccountArea != null && !m_ApplyDepositsRunConfig.AccountArea.Trim().Equals(NullDefault.StringDefault))
                            {
                                objApplyDepositsRun.AccountArea.Code = m_ApplyDepositsRunConfig.AccountArea;
                            }
                        }

                        if (res.IsSuccess)
                        {
                            if (m_ApplyDepositsRunConfig.AccountClass != null && !m_ApplyDepositsRunConfig.AccountClass.Trim().Equals(NullDefault.StringDefault))
                            {
                                objApplyDepositsRun.AccountClass.Code = m_ApplyDepositsRunConfig.AccountClass;
                            }
                        }

                        if (res.IsSuccess)
                        {
                            if (m_ApplyDepositsRunConfig.Group != null && !m_ApplyDepositsRunConfig.Group.Trim().Equals(NullDefault.StringDefault))
                            {
                                objApplyDepositsRun.AccountGroup.Code = m_ApplyDepositsRunConfig.Group;
                            }
                        }

                        if (res.IsSuccess)
                        {
                            if (m_ApplyDepositsRunConfig.SubGroup != null && !m_ApplyDepositsRunConfig.SubGroup.Trim().Equals(NullDefault.StringDefault))
                            {
                                objApplyDepositsRun.AccountSubGroup.Code = m_ApplyDepositsRunConfig.SubGroup;
                            }
                        }
                    }
                    else
                    {
                        res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null Component ApplyDepositsRun in SetControlValues().");
                    }
                }

            return res;
        }

        /// <summary>
        /// Resolves a bill type key to its name. Keys of 1 or less skip the lookup and yield the
        /// default string; for example key 1 returns the default, while key 7 loads bill type 7 and
        /// returns its name.
        /// </summary>
        private Result GetBillType(int p_iBillTypeKey, out string p_sBillType)
        {
            Result res = Result.Success;
            string sBillType = NullDefault.StringDefault;
            if (p_iBillTypeKey > 1)
            {
                IBillType objBillType = NewComponent(m_BILLTYPEMoniker, this.CurrentUser) as IBillType;

                if (objBillType != null)
                {
                    objBillType.BillTypeKey = p_iBillTypeKey;

                    res += objBillType.LoadByKey();
                    if (res.IsSuccess)
                    {
                        // A successful load that finds no record still leaves the default string
                        // as the result, without an error.
                        if (!res.IsNoDataFound)
                        {
                            sBillType = objBillType.BillType;
                        }
                    }
                    else
                    {
                        // A failed load adds a FAILEDLoad error on top of the load's own result;
                        // the output stays the default string.
                        res += new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, "BillType LOAD FAILED in GetBillType.");
                    }
                }
                else
                {
                    res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "BillType is NULL in GetBillType.");
                }
            }
            p_sBillType = sBillType;
            return res;
        }

        #region Task Condition
        /// <summary>
        /// Gives the scheduler the condition for a schedule. Control values are saved to state
        /// first, so the condition returned reflects the current component, then it is read back
        /// from state.
        /// </summary>
        public Result GetCondition(int scheduleKey, out object condition)
        {
            Result res = Result.Success;

            condition = null;

            // Assignment starts the result fresh; the state read below adds to it, so a missing
            // state value fails both calls and leaves the condition null.
            res = GetControlValues();

            // The output is set only if both steps succeeded, so a null condition means one of
            // them failed.
            res += GetApplyDepositsRunStateValue(m_SVAPPLYDEPOSITSRUNTASKCONDITION, out m_ApplyDepositsRunConfig);

                        
            if (res.IsSuccess)
            {
                condition = m_ApplyDepositsRunConfig;
            }

            return res;
        }

        /// <summary>
        /// Reverse of SetControlValues: copies every filter from the component into the stored
        /// condition and saves it. Blank codes are copied as they are, unlike the checks in
        /// SetControlValues.
        /// </summary>
        private Result GetControlValues()
        {
            Result res = Result.Success;

             res = GetApplyDepositsRunStateValue(m_SVAPPLYDEPOSITSRUNTASKCONDITION, out m_ApplyDepositsRunConfig);

             if (res.IsSuccess && m_ApplyDepositsRunConfig != null)
             {
                 IApplyDepositsRun objApplyDepositsRun = this.CompList.GetByID(m_APPLYDEPOSITSRUN) as IApplyDepositsRun;

                 if (objApplyDepositsRun != null)
                 {
                     m_ApplyDepositsRunConfig.ApplicationTarget = Converter.CastToInt(objApplyDepositsRun.ApplicationTarget);
                     m_ApplyDepositsRunConfig.AccountArea = objApplyDepositsRun.AccountArea.Code;
                     m_ApplyDepositsRunConfig.AccountClass = objApplyDepositsRun.AccountClass.Code;
                     m_ApplyDepositsRunConfig.Group = objApplyDepositsRun.AccountGroup.Code;
                     m_ApplyDepositsRunConfig.SubGroup = objApplyDepositsRun.AccountSubGroup.Code;
                     m_ApplyDepositsRunConfig.BillingCycle = objApplyDepositsRun.BillingCycle.Code;
                     // The bill type is stored as its key, which comes from the popup or from
                     // ValidateBillType; the name itself is not kept in the condition.
                     m_ApplyDepositsRunConfig.BillType = ((IBillTypeBase)objApplyDepositsRun.BillType).BillTypeKey;

                     // Saving here lets GetCondition and the TaskConfig getter see the new values.
                     SaveStateValue(m_SVAPPLYDEPOSITSRUNTASKCONDITION, m_ApplyDepositsRunConfig);
                 }
                 else
                 {
                     res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null Component ApplyDepositsRun in GetControlvalues().");
                 }                 
             }

             return res;
        }
        #endregion Task Condition

        /// <summary>
        /// Resolves a bill type name to the key of the first ACTIVE match. Anything other than a
        /// found match leaves the output at the default int, which the caller reads as invalid,
        /// whatever value was passed in by ref.
        /// </summary>
        private Result ValidateBillType(string p_sBillType, ref int p_iBillTypeKey)
        {
            Result res = Result.Success;
            int iBillTypeKey = NullDefault.IntDefault;

            // A blank name after trimming skips the lookup and returns the default key with a
            // success result.
            if (p_sBillType.Trim() != NullDefault.StringDefault)
            {
                IBillTypeCollection objBillTypes = NewComponent( m_BILLTYPESMoniker, CurrentUser) as IBillTypeCollection;
                
                if (objBillTypes != null)
                {
                    // Assignment replaces the result, so the outcome of the load alone decides the
                    // branches below.
                    res = objBillTypes.LoadBillTypes( p_sBillType, "ACTIVE");

                    if (res.IsSuccess)
                    {
                        // An unknown name adds an Information result with the localized
                        // InvalidBillType text, and the key stays at its default.
                        if (res.IsNoDataFound)
                        {
                            res += ShowErrorMessage(iInvalidBillType, m_INVALIDBillType);
                        }
                        else
                        {
                            // With several matches, only the first entry in the collection is
                            // used.
                            IBillType objBillType = (IBillType)objBillTypes[0];
     
                            if (objBillType != null)
                            {
                                iBillTypeKey = objBillType.BillTypeKey;
                            }
                            else
                            {
                                res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "BillType is NULL in ValidateBillType.");
                            }
                        }
                    }
                    else
                    {
                        res += new Result(this, AppletResultCodes.FAILEDLoad, ResultSeverity.Error, "BillTypes LOAD FAILED in ValidateBillType.");
                    }
                }
                else
                {
                    res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "BillTypes is NULL in ValidateBillType.");
                }
            }
            p_iBillTypeKey = iBillTypeKey;
            return res;
        }

        /// <summary>
        /// Sets the flag true for a default code without looking anything up. Otherwise the flag is
        /// true only when the cycle loads and is found; a failed load leaves it false with the
        /// load's error in the result.
        /// </summary>
        private Result ValidateBillingCycle(string p_sBillingCycle, out bool p_bIsValid)
        {
            Result res = Result.Success;

            p_bIsValid = NullDefault.BoolDefault;

            if (p_sBillingCycle != NullDefault.StringDefault)
            {
                ICycle objBillingCycle = NewComponent(m_BILLINGCYCLEMoniker, CurrentUser) as ICycle;

                if (objBillingCycle != null)
                {
                    objBillingCycle.Code = p_sBillingCycle;
                    res += objBillingCycle.LoadByKey();

                    if (res.IsSuccess)
                    {
                        if (!res.IsNoDataFound)
                        {
                            p_bIsValid = true;
                        }
                        else
                        {
                            // Unlike the bill type, the cycle uses a literal message ID rather
                            // than one of the public message fields.
                            res += ShowErrorMessage(iInvalidBillingCycle, "InvalidBillingCycle");
                        }
                    }
                }
                else
                {
                    res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null Component Billing Cycle in ValidateBillingCycle()");
                }
            }
            else
            {
                p_bIsValid = true;
            }

            return res;
        }

        /// <summary>
        /// Shows ErrorMessage
        /// </summary>
        private Result ShowErrorMessage(int p_iErrorCode, string p_sMessageId)
        {
            // Loads the localized text for the message ID when a string table is present,
            // replacing the ID with that text, then adds an Information-severity result with the
            // given code. Without a string table, the raw ID becomes the message.
            Result res = Result.Success;
            if (ServerApplication.Strings != null)
            {
                res += ServerApplication.Strings.LoadLocalString(ref p_sMessageId, this, p_sMessageId);
            }
            if (res.IsSuccess)
            {
                res += new Result(p_iErrorCode, ResultSeverity.Information, p_sMessageId);
            }
            return res;
        }
        
        /// <summary>
        /// Checks the component's filters in a fixed order: bill type, area, class, group,
        /// subgroup, billing cycle. Each check runs only while the result is successful, the flag
        /// is still true, and its code is not the default. Each one overwrites the flag, so the
        /// first unknown code stops the rest; for example, an unknown area means class, group,
        /// subgroup and cycle are never loaded.
        /// </summary>
        private Result ValidateApplyDepositsRun(out bool p_bIsValidInput)
        {
            Result res = Result.Success;

           
           
            // Starts as valid, so an empty form with every filter blank passes without any lookup.
            p_bIsValidInput = true;

            IApplyDepositsRun objApplyDepositsRun = this.CompList.GetByID(m_APPLYDEPOSITSRUN) as IApplyDepositsRun;

            if (objApplyDepositsRun != null)
            {

                int iBillTypeKey = NullDefault.IntDefault;

                // A blank bill type name is not checked at all, and the component keeps whatever
                // key it already had.
                if (((IBillTypeBase)objApplyDepositsRun.BillType).BillType.Trim() != NullDefault.StringDefault)
                {
                    res += ValidateBillType(((IBillTypeBase)objApplyDepositsRun.BillType).BillType, ref iBillTypeKey);

                    // A found bill type's key is written to the component here, and
                    // GetControlValues later saves it into the condition.
                    if (res.IsSuccess && iBillTypeKey != NullDefault.IntDefault)
                    {
                        ((IBillTypeBase)objApplyDepositsRun.BillType).BillTypeKey = iBillTypeKey;
                        p_bIsValidInput = true;
                    }
                    else
                    {
                        p_bIsValidInput = false;
                    }
                }
                if (res.IsSuccess)
                {
                    if (p_bIsValidInput && objApplyDepositsRun.AccountArea.Code != NullDefault.StringDefault)
                    {
                        res += ValidateAccountArea(objApplyDepositsRun.AccountArea.Code, out p_bIsValidInput);
                    }
                }
                if (res.IsSuccess)
                {
                    if (p_bIsValidInput && objApplyDepositsRun.AccountClass.Code != NullDefault.StringDefault)
                    {
                        res += ValidateAccountClass(objApplyDepositsRun.AccountClass.Code, out p_bIsValidInput);
                    }
                }
                if (res.IsSuccess)
                {
                    if (p_bIsValidInput && objApplyDepositsRun.AccountGroup.Code != NullDefault.StringDefault)
                    {
                        res += ValidateGroup(objApplyDepositsRun.AccountGroup.Code, out p_bIsValidInput);
                    }

                }
                if (res.IsSuccess)
                {
                    if (p_bIsValidInput && objApplyDepositsRun.AccountSubGroup.Code != NullDefault.StringDefault)
                    {
                        res += ValidateSubGroup(objApplyDepositsRun.AccountSubGroup.Code, out p_bIsValidInput);
                    }
                }

                if (res.IsSuccess)
                {
                    if (p_bIsValidInput && objApplyDepositsRun.BillingCycle.Code != NullDefault.StringDefault)
                    {
                        res += ValidateBillingCycle(objApplyDepositsRun.BillingCycle.Code, out p_bIsValidInput);
                    }
                }
            }
            else
            {
                res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null component ApplyDepositsRun in ValidateApplyDepositsRun.");
            }
            return res;
        }

        /// <summary>
        /// Looks up an account area by code. A default code is not handled inside this method and
        /// leaves the flag false, so the caller only passes codes that are not the default.
        /// </summary>
        private Result ValidateAccountArea(string p_sArea, out bool p_bIsValid)
        {
            Result res = Result.Success;

            p_bIsValid = NullDefault.BoolDefault;

            if (p_sArea != NullDefault.StringDefault)
            {
                IArea objArea = NewComponent(m_ACCOUNTAREAMoniker, CurrentUser) as IArea;

                if (objArea != null)
                {
                    objArea.Code = p_sArea;
                    res += objArea.LoadByKey();

                    if (res.IsSuccess)
                    {
                        if (!res.IsNoDataFound)
                        {
                            p_bIsValid = true;
                        }
                        else
                        {
                            res += ShowErrorMessage(iInvalidAccountArea, "InvalidAccountArea");
                        }
                    }
                }
                else
                {
                    res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null Component Account Area in ValidateAccountArea().");
                }
            }

            return res;
        }

        /// <summary>
        /// Same pattern as the other validators, except that the class component is created before
        /// the code is checked, and a default code counts as valid.
        /// </summary>
        private Result ValidateAccountClass(string p_sAccountClass, out bool p_bIsValid)
        {
            Result res = Result.Success;

            p_bIsValid = NullDefault.BoolDefault;
            IClass objAccountClass = NewComponent(m_ACCOUNTCLASSMoniker, CurrentUser) as IClass;

            if (p_sAccountClass != NullDefault.StringDefault)
            {
                if (objAccountClass != null)
                {
                    objAccountClass.Code = p_sAccountClass;
                    res += objAccountClass.LoadByKey();

                    if (res.IsSuccess)
                    {
                        if (!res.IsNoDataFound)
                        {
                            p_bIsValid = true;
                        }
                        else
                        {
                            res += ShowErrorMessage(iInvalidAccountClass, "InvalidAccountClass");
                        }
                    }
                }
                else
                {
                    res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null Component Account Class in ValidateAccountClass().");
                }
            }
            else
            {
                p_bIsValid = true;
            }

            return res;
        }

        /// <summary>
        /// Checks an account group code. Only the no-data flag decides the outcome here, not
        /// IsSuccess: a record found marks the code valid, and a missing one adds the InvalidGroup
        /// message.
        /// </summary>
        private Result ValidateGroup(string p_sAccountGroupCode, out bool p_bIsValid)
        {
            Result res = Result.Success;

            p_bIsValid = NullDefault.BoolDefault;

            if (p_sAccountGroupCode != NullDefault.StringDefault)
            {
                IAccountGroup objAccountGroup = NewComponent(m_ACCOUNTGROUPMoniker, CurrentUser) as IAccountGroup;

                if (objAccountGroup != null)
                {
                    objAccountGroup.Code = p_sAccountGroupCode;
                    res += objAccountGroup.LoadByKey();

                    if (!res.IsNoDataFound)
                    {
                        p_bIsValid = true;
                    }
                    else
                    {
                        res += ShowErrorMessage(iInvalidGroup, "InvalidGroup");
                    }
                }
                else
                {
                    res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null component AccountGroup in ValidateCycleGroup().");
                }
            }
            else
            {
                p_bIsValid = true;
            }

            return res;
        }

        /// <summary>
        /// Checks a subgroup code with the same rules as the billing cycle: a default code is valid
        /// without a lookup, a found record is valid, and a missing one adds the InvalidSubGroup
        /// message.
        /// </summary>
        private Result ValidateSubGroup(string p_sSubGroupCode, out bool p_bIsValid)
        {
            Result res = Result.Success;

            p_bIsValid = NullDefault.BoolDefault;

            if (p_sSubGroupCode != NullDefault.StringDefault)
            {
                ISubGroup objSubGroup = NewComponent(m_SUBGROUPMoniker, CurrentUser) as ISubGroup;

                if (objSubGroup != null)
                {
                    objSubGroup.Code = p_sSubGroupCode;
                    res += objSubGroup.LoadByKey();

                    if (res.IsSuccess)
                    {
                        if (!res.IsNoDataFound)
                        {
                            p_bIsValid = true;
                        }
                        else
                        {
                            res += ShowErrorMessage(iInvalidSubgroup, "InvalidSubGroup");
                        }
                    }
                }
                else
                {
                    res += new Result(this, AppletResultCodes.NULLComponent, ResultSeverity.Error, "Null component SubGroup in ValidateSubGroup().");
                }
            }
            else
            {
                p_bIsValid = true;
            }

            return res;
        }
    }
}
