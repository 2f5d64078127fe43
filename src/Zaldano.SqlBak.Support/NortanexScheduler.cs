/*
 * A Windows Forms user control lets a user choose when a task runs: manually, daily either once or
 * at an interval between two times, or weekly on chosen weekdays. It turns that choice into a
 * configuration string and reads one back. Control events update three shared fields, _frequency,
 * _interval and _intervalUnit, and then call RaiseConfigurationChangedEvent, which rebuilds
 * ConfigurationString from those fields and the controls. The constructor binds the interval
 * drop-down before applying defaults. The change event stays silent until the ConfigurationString
 * setter has run once. Duration dates travel separately through DurationStartStr and
 * DurationEndStr.
 */
namespace Zaldano.SqlBak.Support
{
    using System;
    using System.Collections;
    using System.Windows.Forms;

    /// <summary>
    /// UserControl to allow the user to configure the scheduled task
    /// </summary>
    public class NortanexScheduler : System.Windows.Forms.UserControl
    {
        #region Initialization

        /// <summary>
        /// The three radio buttons in gbOccurrence form one WinForms group, so checking one
        /// unchecks the others, and CheckedChanged fires for both the button being checked and the
        /// one being unchecked.
        /// </summary>
        private System.Windows.Forms.GroupBox gbOccurrence;
        private System.Windows.Forms.RadioButton rdoManual;
        private System.Windows.Forms.RadioButton rdoWeekly;
        private System.Windows.Forms.RadioButton rdoDaily;
        /// <summary>
        /// Only Monday to Friday have check boxes, so the getter writes and the setter restores
        /// only these five days.
        /// </summary>
        private System.Windows.Forms.GroupBox gbWeeklyScheduler;
        private System.Windows.Forms.CheckBox chkTuesday;
        private System.Windows.Forms.CheckBox chkWednesday;
        private System.Windows.Forms.CheckBox chkFriday;
        private System.Windows.Forms.CheckBox chkThursday;
        private System.Windows.Forms.CheckBox chkMonday;
        private System.Windows.Forms.GroupBox gbContainer;
        /// <summary>
        /// gbDaily holds both the once-a-day picker and the interval panel; the Weekly handler
        /// shows it too, because the weekly time of day comes from dtpOccursOnce.
        /// </summary>
        private System.Windows.Forms.GroupBox gbDaily;
        private System.Windows.Forms.Panel pnlIntervalSchedule;
        private System.Windows.Forms.RadioButton rdoOccursEvery;
        private System.Windows.Forms.Panel pnlOccursEvery;
        /// <summary>
        /// nudMinutes and nudHours are read-only spinners that share one position, and only the one
        /// matching the drop-down selection is visible and enabled.
        /// </summary>
        private System.Windows.Forms.NumericUpDown nudMinutes;
        private System.Windows.Forms.NumericUpDown nudHours;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Only the time-of-day part of these pickers is written out, through ToShortTimeString.
        /// </summary>
        private System.Windows.Forms.DateTimePicker dtpEndTime;
        private System.Windows.Forms.DateTimePicker dtpStartTime;
        private System.Windows.Forms.ComboBox cboIntervalType;
        private System.Windows.Forms.RadioButton rdoOccursOnce;
        private System.Windows.Forms.Panel pnlOccursOnce;
        private System.Windows.Forms.DateTimePicker dtpOccursOnce;
        
        /// <summary>
        /// Duration start and end dates are not part of ConfigurationString; hosts read them
        /// through DurationStartStr and DurationEndStr.
        /// </summary>
        private System.Windows.Forms.GroupBox gbDuration;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.RadioButton rdoNoEndDate;
        private System.Windows.Forms.RadioButton rdoEndDate;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.DateTimePicker dtpDurationEnd;
        private System.Windows.Forms.DateTimePicker dtpDurationStart;

        /// <summary>
        /// Holds Manual, Daily or Weekly. It is set by the occurrence radio handlers and by
        /// FrequencyStr, and read when the configuration is built.
        /// </summary>
        private Frequency _frequency;
        /// <summary>
        /// Holds Once or Interval. The Occurs once and Occurs every handlers keep it in step with
        /// the radio pair, and IntervalStr writes it out.
        /// </summary>
        private IntervalType _interval;
        /// <summary>
        /// Selects which spinner feeds IntervalMinutes; only the drop-down selection handler sets
        /// it.
        /// </summary>
        private IntervalUnit _intervalUnit;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit Dispose and not from a
            // finalizer; the base class then disposes the child controls.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.gbOccurrence = new System.Windows.Forms.GroupBox();
            this.rdoManual = new System.Windows.Forms.RadioButton();
            this.rdoWeekly = new System.Windows.Forms.RadioButton();
            this.rdoDaily = new System.Windows.Forms.RadioButton();
            this.gbWeeklyScheduler = new System.Windows.Forms.GroupBox();
            this.chkTuesday = new System.Windows.Forms.CheckBox();
            this.chkWednesday = new System.Windows.Forms.CheckBox();
            this.chkFriday = new System.Windows.Forms.CheckBox();
            this.chkThursday = new System.Windows.Forms.CheckBox();
            this.chkMonday = new System.Windows.Forms.CheckBox();
            this.gbContainer = new System.Windows.Forms.GroupBox();
            this.gbDaily = new System.Windows.Forms.GroupBox();
            this.pnlIntervalSchedule = new System.Windows.Forms.Panel();
            this.rdoOccursEvery = new System.Windows.Forms.RadioButton();
            this.pnlOccursEvery = new System.Windows.Forms.Panel();
            this.nudMinutes = new System.Windows.Forms.NumericUpDown();
            this.nudHours = new System.Windows.Forms.NumericUpDown();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.dtpEndTime = new System.Windows.Forms.DateTimePicker();
            this.dtpStartTime = new System.Windows.Forms.DateTimePicker();
            this.cboIntervalType = new System.Windows.Forms.ComboBox();
            this.rdoOccursOnce = new System.Windows.Forms.RadioButton();
            this.pnlOccursOnce = new System.Windows.Forms.Panel();
            this.dtpOccursOnce = new System.Windows.Forms.DateTimePicker();
            this.gbDuration = new System.Windows.Forms.GroupBox();
            this.label4 = new System.Windows.Forms.Label();
            this.rdoNoEndDate = new System.Windows.Forms.RadioButton();
            this.rdoEndDate = new System.Windows.Forms.RadioButton();
            this.label3 = new System.Windows.Forms.Label();
            this.dtpDurationEnd = new System.Windows.Forms.DateTimePicker();
            this.dtpDurationStart = new System.Windows.Forms.DateTimePicker();
            this.gbOccurrence.SuspendLayout();
            this.gbWeeklyScheduler.SuspendLayout();
            this.gbContainer.SuspendLayout();
            this.gbDaily.SuspendLayout();
            this.pnlIntervalSchedule.SuspendLayout();
            this.pnlOccursEvery.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudMinutes)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudHours)).BeginInit();
            this.pnlOccursOnce.SuspendLayout();
            this.gbDuration.SuspendLayout();
            this.SuspendLayout();
            // 
            // gbOccurrence
            // 
            this.gbOccurrence.Controls.Add(this.rdoManual);
            this.gbOccurrence.Controls.Add(this.rdoWeekly);
            this.gbOccurrence.Controls.Add(this.rdoDaily);
            this.gbOccurrence.Location = new System.Drawing.Point(6, 19);
            this.gbOccurrence.Name = "gbOccurrence";
            this.gbOccurrence.Size = new System.Drawing.Size(112, 92);
            this.gbOccurrence.TabIndex = 1;
            this.gbOccurrence.TabStop = false;
            this.gbOccurrence.Text = "Occurs";
            // 
            // rdoManual
            // 
            this.rdoManual.AutoSize = true;
            this.rdoManual.Location = new System.Drawing.Point(18, 19);
            this.rdoManual.Name = "rdoManual";
            this.rdoManual.Size = new System.Drawing.Size(67, 17);
            this.rdoManual.TabIndex = 3;
            this.rdoManual.TabStop = true;
            this.rdoManual.Text = "Manually";
            this.rdoManual.UseVisualStyleBackColor = true;
            this.rdoManual.CheckedChanged += new System.EventHandler(this.rdoManual_CheckedChanged);
            // 
            // rdoWeekly
            // 
            this.rdoWeekly.AutoSize = true;
            this.rdoWeekly.Location = new System.Drawing.Point(18, 65);
            this.rdoWeekly.Name = "rdoWeekly";
            this.rdoWeekly.Size = new System.Drawing.Size(61, 17);
            this.rdoWeekly.TabIndex = 2;
            this.rdoWeekly.TabStop = true;
            this.rdoWeekly.Text = "Weekly";
            this.rdoWeekly.UseVisualStyleBackColor = true;
            this.rdoWeekly.CheckedChanged += new System.EventHandler(this.rdoWeekly_CheckedChanged);
            // 
            // rdoDaily
            // 
            this.rdoDaily.AutoSize = true;
            this.rdoDaily.Location = new System.Drawing.Point(18, 42);
            this.rdoDaily.Name = "rdoDaily";
            this.rdoDaily.Size = new System.Drawing.Size(48, 17);
            this.rdoDaily.TabIndex = 1;
            this.rdoDaily.TabStop = true;
            this.rdoDaily.Text = "Daily";
            this.rdoDaily.UseVisualStyleBackColor = true;
            this.rdoDaily.CheckedChanged += new System.EventHandler(this.rdoDaily_CheckedChanged);
            // 
            // gbWeeklyScheduler
            // 
            this.gbWeeklyScheduler.Controls.Add(this.chkTuesday);
            this.gbWeeklyScheduler.Controls.Add(this.chkWednesday);
            this.gbWeeklyScheduler.Controls.Add(this.chkFriday);
            this.gbWeeklyScheduler.Controls.Add(this.chkThursday);
            this.gbWeeklyScheduler.Controls.Add(this.chkMonday);
            this.gbWeeklyScheduler.Location = new System.Drawing.Point(124, 19);
            this.gbWeeklyScheduler.Name = "gbWeeklyScheduler";
            this.gbWeeklyScheduler.Size = new System.Drawing.Size(274, 92);
            this.gbWeeklyScheduler.TabIndex = 4;
            this.gbWeeklyScheduler.TabStop = false;
            this.gbWeeklyScheduler.Text = "Weekly";
            // 
            // chkTuesday
            // 
            this.chkTuesday.AutoSize = true;
            this.chkTuesday.Location = new System.Drawing.Point(92, 20);
            this.chkTuesday.Name = "chkTuesday";
            this.chkTuesday.Size = new System.Drawing.Size(67, 17);
            this.chkTuesday.TabIndex = 6;
            this.chkTuesday.Text = "Tuesday";
            this.chkTuesday.UseVisualStyleBackColor = true;
            this.chkTuesday.CheckedChanged += new System.EventHandler(this.Control_ValueChanged);
            // 
            // chkWednesday
            // 
            this.chkWednesday.AutoSize = true;
            this.chkWednesday.Location = new System.Drawing.Point(178, 19);
            this.chkWednesday.Name = "chkWednesday";
            this.chkWednesday.Size = new System.Drawing.Size(83, 17);
            this.chkWednesday.TabIndex = 5;
            this.chkWednesday.Text = "Wednesday";
            this.chkWednesday.UseVisualStyleBackColor = true;
            this.chkWednesday.CheckedChanged += new System.EventHandler(this.Control_ValueChanged);
            // 
            // chkFriday
            // 
            this.chkFriday.AutoSize = true;
            this.chkFriday.Location = new System.Drawing.Point(140, 42);
            this.chkFriday.Name = "chkFriday";
            this.chkFriday.Size = new System.Drawing.Size(54, 17);
            this.chkFriday.TabIndex = 2;
            this.chkFriday.Text = "Friday";
            this.chkFriday.UseVisualStyleBackColor = true;
            this.chkFriday.CheckedChanged += new System.EventHandler(this.Control_ValueChanged);
            // 
            // chkThursday
            // 
            this.chkThursday.AutoSize = true;
            this.chkThursday.Location = new System.Drawing.Point(54, 42);
            this.chkThursday.Name = "chkThursday";
            this.chkThursday.Size = new System.Drawing.Size(70, 17);
            this.chkThursday.TabIndex = 1;
            this.chkThursday.Text = "Thursday";
            this.chkThursday.UseVisualStyleBackColor = true;
            this.chkThursday.CheckedChanged += new System.EventHandler(this.Control_ValueChanged);
            // 
            // chkMonday
            // 
            this.chkMonday.AutoSize = true;
            this.chkMonday.Location = new System.Drawing.Point(8, 20);
            this.chkMonday.Name = "chkMonday";
            this.chkMonday.Size = new System.Drawing.Size(64, 17);
            this.chkMonday.TabIndex = 0;
            this.chkMonday.Text = "Monday";
            this.chkMonday.UseVisualStyleBackColor = true;
            this.chkMonday.CheckedChanged += new System.EventHandler(this.Control_ValueChanged);
            // 
            // gbContainer
            // 
            this.gbContainer.Controls.Add(this.gbDuration);
            this.gbContainer.Controls.Add(this.gbDaily);
            this.gbContainer.Controls.Add(this.gbOccurrence);
            this.gbContainer.Controls.Add(this.gbWeeklyScheduler);
            this.gbContainer.Location = new System.Drawing.Point(0, 0);
            this.gbContainer.Name = "gbContainer";
            this.gbContainer.Size = new System.Drawing.Size(406, 359);
            this.gbContainer.TabIndex = 5;
            this.gbContainer.TabStop = false;
            // 
            // gbDaily
            // 
            this.gbDaily.AutoSize = true;
            this.gbDaily.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.gbDaily.Controls.Add(this.pnlIntervalSchedule);
            this.gbDaily.Controls.Add(this.rdoOccursOnce);
            this.gbDaily.Controls.Add(this.pnlOccursOnce);
            this.gbDaily.Location = new System.Drawing.Point(6, 117);
            this.gbDaily.Name = "gbDaily";
            this.gbDaily.Padding = new System.Windows.Forms.Padding(3, 3, 3, 0);
            this.gbDaily.Size = new System.Drawing.Size(323, 155);
            this.gbDaily.TabIndex = 5;
            this.gbDaily.TabStop = false;
            this.gbDaily.Text = "Daily";
            // 
            // pnlIntervalSchedule
            // 
            this.pnlIntervalSchedule.Controls.Add(this.rdoOccursEvery);
            this.pnlIntervalSchedule.Controls.Add(this.pnlOccursEvery);
            this.pnlIntervalSchedule.Location = new System.Drawing.Point(6, 42);
            this.pnlIntervalSchedule.Name = "pnlIntervalSchedule";
            this.pnlIntervalSchedule.Size = new System.Drawing.Size(311, 97);
            this.pnlIntervalSchedule.TabIndex = 5;
            // 
            // rdoOccursEvery
            // 
            this.rdoOccursEvery.AutoSize = true;
            this.rdoOccursEvery.Location = new System.Drawing.Point(3, 3);
            this.rdoOccursEvery.Name = "rdoOccursEvery";
            this.rdoOccursEvery.Size = new System.Drawing.Size(94, 17);
            this.rdoOccursEvery.TabIndex = 1;
            this.rdoOccursEvery.TabStop = true;
            this.rdoOccursEvery.Text = "Occurs every :";
            this.rdoOccursEvery.UseVisualStyleBackColor = true;
            this.rdoOccursEvery.CheckedChanged += new System.EventHandler(this.rdoOccursEvery_CheckedChanged);
            // 
            // pnlOccursEvery
            // 
            this.pnlOccursEvery.Controls.Add(this.nudMinutes);
            this.pnlOccursEvery.Controls.Add(this.nudHours);
            this.pnlOccursEvery.Controls.Add(this.label2);
            this.pnlOccursEvery.Controls.Add(this.label1);
            this.pnlOccursEvery.Controls.Add(this.dtpEndTime);
            this.pnlOccursEvery.Controls.Add(this.dtpStartTime);
            this.pnlOccursEvery.Controls.Add(this.cboIntervalType);
            this.pnlOccursEvery.Location = new System.Drawing.Point(121, 3);
            this.pnlOccursEvery.Name = "pnlOccursEvery";
            this.pnlOccursEvery.Size = new System.Drawing.Size(178, 87);
            this.pnlOccursEvery.TabIndex = 4;
            // 
            // nudMinutes
            // 
            this.nudMinutes.Increment = new decimal(new int[] {
            5,
            0,
            0,
            0});
            this.nudMinutes.Location = new System.Drawing.Point(19, 5);
            this.nudMinutes.Maximum = new decimal(new int[] {
            55,
            0,
            0,
            0});
            this.nudMinutes.Minimum = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.nudMinutes.Name = "nudMinutes";
            this.nudMinutes.ReadOnly = true;
            this.nudMinutes.Size = new System.Drawing.Size(44, 20);
            this.nudMinutes.TabIndex = 5;
            this.nudMinutes.Value = new decimal(new int[] {
            15,
            0,
            0,
            0});
            this.nudMinutes.ValueChanged += new System.EventHandler(this.Control_ValueChanged);
            // 
            // nudHours
            // 
            this.nudHours.Location = new System.Drawing.Point(6, 5);
            this.nudHours.Maximum = new decimal(new int[] {
            23,
            0,
            0,
            0});
            this.nudHours.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudHours.Name = "nudHours";
            this.nudHours.ReadOnly = true;
            this.nudHours.Size = new System.Drawing.Size(44, 20);
            this.nudHours.TabIndex = 6;
            this.nudHours.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.nudHours.ValueChanged += new System.EventHandler(this.Control_ValueChanged);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 63);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(61, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "Ending at : ";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 37);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(64, 13);
            this.label1.TabIndex = 5;
            this.label1.Text = "Starting at : ";
            // 
            // dtpEndTime
            // 
            this.dtpEndTime.CustomFormat = "h:mm tt";
            this.dtpEndTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpEndTime.Location = new System.Drawing.Point(73, 59);
            this.dtpEndTime.Name = "dtpEndTime";
            this.dtpEndTime.ShowUpDown = true;
            this.dtpEndTime.Size = new System.Drawing.Size(83, 20);
            this.dtpEndTime.TabIndex = 4;
            this.dtpEndTime.ValueChanged += new System.EventHandler(this.Control_ValueChanged);
            // 
            // dtpStartTime
            // 
            this.dtpStartTime.CustomFormat = "h:mm tt";
            this.dtpStartTime.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpStartTime.Location = new System.Drawing.Point(73, 33);
            this.dtpStartTime.Name = "dtpStartTime";
            this.dtpStartTime.ShowUpDown = true;
            this.dtpStartTime.Size = new System.Drawing.Size(83, 20);
            this.dtpStartTime.TabIndex = 3;
            this.dtpStartTime.ValueChanged += new System.EventHandler(this.Control_ValueChanged);
            // 
            // cboIntervalType
            // 
            this.cboIntervalType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboIntervalType.FormattingEnabled = true;
            this.cboIntervalType.Location = new System.Drawing.Point(73, 4);
            this.cboIntervalType.Name = "cboIntervalType";
            this.cboIntervalType.Size = new System.Drawing.Size(78, 21);
            this.cboIntervalType.TabIndex = 2;
            this.cboIntervalType.SelectedIndexChanged += new System.EventHandler(this.cboIntervalType_SelectedIndexChanged);
            // 
            // rdoOccursOnce
            // 
            this.rdoOccursOnce.AutoSize = true;
            this.rdoOccursOnce.Location = new System.Drawing.Point(9, 19);
            this.rdoOccursOnce.Name = "rdoOccursOnce";
            this.rdoOccursOnce.Size = new System.Drawing.Size(101, 17);
            this.rdoOccursOnce.TabIndex = 0;
            this.rdoOccursOnce.TabStop = true;
            this.rdoOccursOnce.Text = "Occurs once at:";
            this.rdoOccursOnce.UseVisualStyleBackColor = true;
            this.rdoOccursOnce.CheckedChanged += new System.EventHandler(this.rdoOccursOnce_CheckedChanged);
            // 
            // pnlOccursOnce
            // 
            this.pnlOccursOnce.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlOccursOnce.Controls.Add(this.dtpOccursOnce);
            this.pnlOccursOnce.Location = new System.Drawing.Point(118, 11);
            this.pnlOccursOnce.Margin = new System.Windows.Forms.Padding(0);
            this.pnlOccursOnce.Name = "pnlOccursOnce";
            this.pnlOccursOnce.Size = new System.Drawing.Size(91, 31);
            this.pnlOccursOnce.TabIndex = 3;
            // 
            // dtpOccursOnce
            // 
            this.dtpOccursOnce.CustomFormat = "h:mm tt";
            this.dtpOccursOnce.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtpOccursOnce.Location = new System.Drawing.Point(3, 6);
            this.dtpOccursOnce.Name = "dtpOccursOnce";
            this.dtpOccursOnce.ShowUpDown = true;
            this.dtpOccursOnce.Size = new System.Drawing.Size(83, 20);
            this.dtpOccursOnce.TabIndex = 2;
            this.dtpOccursOnce.ValueChanged += new System.EventHandler(this.Control_ValueChanged);
            // 
            // gbDuration
            // 
            this.gbDuration.Controls.Add(this.label4);
            this.gbDuration.Controls.Add(this.rdoNoEndDate);
            this.gbDuration.Controls.Add(this.rdoEndDate);
            this.gbDuration.Controls.Add(this.label3);
            this.gbDuration.Controls.Add(this.dtpDurationEnd);
            this.gbDuration.Controls.Add(this.dtpDurationStart);
            this.gbDuration.Location = new System.Drawing.Point(6, 278);
            this.gbDuration.Name = "gbDuration";
            this.gbDuration.Size = new System.Drawing.Size(392, 71);
            this.gbDuration.TabIndex = 6;
            this.gbDuration.TabStop = false;
            this.gbDuration.Text = "Duration";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(209, 45);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(69, 13);
            this.label4.TabIndex = 5;
            this.label4.Text = "No End Date";
            // 
            // rdoNoEndDate
            // 
            this.rdoNoEndDate.AutoSize = true;
            this.rdoNoEndDate.Location = new System.Drawing.Point(189, 45);
            this.rdoNoEndDate.Name = "rdoNoEndDate";
            this.rdoNoEndDate.Size = new System.Drawing.Size(14, 13);
            this.rdoNoEndDate.TabIndex = 4;
            this.rdoNoEndDate.TabStop = true;
            this.rdoNoEndDate.UseVisualStyleBackColor = true;
            this.rdoNoEndDate.CheckedChanged += new System.EventHandler(this.rdoNoEndDate_CheckedChanged);
            // 
            // rdoEndDate
            // 
            this.rdoEndDate.AutoSize = true;
            this.rdoEndDate.Location = new System.Drawing.Point(189, 23);
            this.rdoEndDate.Name = "rdoEndDate";
            this.rdoEndDate.Size = new System.Drawing.Size(14, 13);
            this.rdoEndDate.TabIndex = 3;
            this.rdoEndDate.TabStop = true;
            this.rdoEndDate.UseVisualStyleBackColor = true;
            this.rdoEndDate.CheckedChanged += new System.EventHandler(this.rdoEndDate_CheckedChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(15, 26);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(55, 13);
            this.label3.TabIndex = 2;
            this.label3.Text = "Start Date";
            // 
            // dtpDurationEnd
            // 
            this.dtpDurationEnd.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpDurationEnd.Location = new System.Drawing.Point(209, 19);
            this.dtpDurationEnd.Name = "dtpDurationEnd";
            this.dtpDurationEnd.ShowUpDown = true;
            this.dtpDurationEnd.Size = new System.Drawing.Size(91, 20);
            this.dtpDurationEnd.TabIndex = 1;
            this.dtpDurationEnd.ValueChanged += new System.EventHandler(this.Control_ValueChanged);
            // 
            // dtpDurationStart
            // 
            this.dtpDurationStart.Format = System.Windows.Forms.DateTimePickerFormat.Short;
            this.dtpDurationStart.Location = new System.Drawing.Point(76, 19);
            this.dtpDurationStart.Name = "dtpDurationStart";
            this.dtpDurationStart.ShowUpDown = true;
            this.dtpDurationStart.Size = new System.Drawing.Size(91, 20);
            this.dtpDurationStart.TabIndex = 0;
            this.dtpDurationStart.ValueChanged += new System.EventHandler(this.Control_ValueChanged);
            // 
            // NortanexScheduler
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gbContainer);
            this.Name = "NortanexScheduler";
            this.Size = new System.Drawing.Size(413, 366);
            this.gbOccurrence.ResumeLayout(false);
            this.gbOccurrence.PerformLayout();
            this.gbWeeklyScheduler.ResumeLayout(false);
            this.gbWeeklyScheduler.PerformLayout();
            this.gbContainer.ResumeLayout(false);
            this.gbContainer.PerformLayout();
            this.gbDaily.ResumeLayout(false);
            this.gbDaily.PerformLayout();
            this.pnlIntervalSchedule.ResumeLayout(false);
            this.pnlIntervalSchedule.PerformLayout();
            this.pnlOccursEvery.ResumeLayout(false);
            this.pnlOccursEvery.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.nudMinutes)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.nudHours)).EndInit();
            this.pnlOccursOnce.ResumeLayout(false);
            this.gbDuration.ResumeLayout(false);
            this.gbDuration.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        // internal variables
        private bool _finishedLoading = false;
        /// <summary>
        /// Starts true, so the interval panel is offered for Daily until a host sets
        /// AllowMultipleDailySchedule to false.
        /// </summary>
        private bool _allowMultipleDailyTasks = true;

        public NortanexScheduler()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // BindDropDowns must come first because SetDefaults sets
            // cboIntervalType.SelectedValue, which needs the data source. Events raised while
            // defaults are applied are suppressed because _finishedLoading is still false.
            BindDropDowns();
            SetDefaults();

            // Brings the panel in line with the flag's starting value; later changes go through
            // AllowMultipleDailySchedule.
            pnlIntervalSchedule.Visible = _allowMultipleDailyTasks;
        }

        #endregion

        /// <summary>
        /// Delegate for the <see cref="ConfigurationChanged" /> event.
        /// </summary>
        /// <param name="sender">
        /// Scheduler whose configuration changed.
        /// </param>
        /// <param name="configuration">
        /// A <see cref="String" /> containing the current configuration, or <see cref="String.Empty" /> when the task runs manually.
        /// </param>
        public delegate void ConfigurationChangedEvent(object sender, string configuration);

        /// <summary>
        /// Raised with the rebuilt configuration string after a control change, but only when a
        /// subscriber exists and ConfigurationString has been assigned at least once.
        /// </summary>
        public event ConfigurationChangedEvent ConfigurationChanged;

        /// <summary>
        /// The getter reads the shared fields and controls. The setter drives the controls, and
        /// their handlers then rebuild those fields.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string ConfigurationString
        {
            get
            {
                
                // Manual is stored as an empty string. The setter treats an empty string as "leave
                // defaults", which means Manual after construction.
                if (_frequency == Frequency.Manual)
                {
                    return string.Empty;
                }
                else
                {
                    // Schedule gives the frequency name and IntervalStr gives the enum name of
                    // _interval; together they form the first two parts of the string.
                    string config = Schedule;
                    string intervalConfig = IntervalStr;
                    string timeString = string.Empty;

                    if (_frequency == Frequency.Weekly)
                    {
                        // Each day entry ends with "|", so even a single weekday leaves a "|" in
                        // the third part, which is how the setter tells weekly from interval. With
                        // no weekday checked the third part is empty and the setter rejects the
                        // string, since only two non-empty parts remain.
                        if (chkMonday.Checked) timeString += (int)Days.Monday + "," + RunOnceTimeStr + "|";
                        if (chkTuesday.Checked) timeString += (int)Days.Tuesday + "," + RunOnceTimeStr + "|";
                        if (chkWednesday.Checked) timeString += (int)Days.Wednesday + "," + RunOnceTimeStr + "|";
                        if (chkThursday.Checked) timeString += (int)Days.Thursday + "," + RunOnceTimeStr + "|";
                        if (chkFriday.Checked) timeString += (int)Days.Friday + "," + RunOnceTimeStr + "|";
                    }
                    else if (_frequency == Frequency.Daily)
                    {
                        if (_interval == IntervalType.Once)
                        {
                            timeString += RunOnceTimeStr;
                        }
                        else if (_interval == IntervalType.Interval)
                        {
                            // The interval form is minutes, start time and end time, for example
                            // 30,8:00 AM,5:00 PM for a 30-minute spinner.
                            timeString += IntervalMinutesStr + "," + StartTimeStr + "," + EndTimeStr;
                        }
                        else throw new Exception("Can't read Configuration for scheduler");
                    }
                    else
                    {
                        throw new Exception("Can't read Configuration for scheduler");
                    }
                    // The result has the form "Frequency||Interval||times". Examples:
                    // "Daily||Once||9:00 AM", "Daily||Interval||120,8:00 AM,6:00 PM",
                    // "Weekly||Once||1,9:00 AM|3,9:00 AM|". Weekly always carries "Once" because
                    // the weekly handler checks rdoOccursOnce.
                    return config + "||" + intervalConfig + "||" + timeString;
                }
                
            }
            set
            {
                try
                {
                    // An empty value leaves every control and field as it is.
                    if (value != string.Empty)
                    {
                        // RemoveEmptyEntries is used, so exactly three non-empty parts are
                        // required; an empty time section counts as missing.
                        if (value.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries).Length != 3)
                            throw new Exception("Config string not in proper format");

                        // The setters below fire the radio handlers, so order matters:
                        // FrequencyStr checks Daily or Weekly, whose handlers force "Occurs once";
                        // IntervalStr must run after it so a stored "Interval" overrides that.
                        string[] config = value.Split(new string[] { "||" }, StringSplitOptions.RemoveEmptyEntries);

                        // Frequency
                        FrequencyStr = config[0];
                        // Interval
                        IntervalStr = config[1];

                        // Extract days, start, end time
                        if (config[2].Contains("|"))
                        {
                            // Each entry is a day number, a comma and a time. The trailing "|"
                            // leaves an empty piece, which RemoveEmptyEntries drops.
                            string[] days = config[2].Split(new string[] { "|" }, StringSplitOptions.RemoveEmptyEntries);
                            foreach (string day in days)
                            {
                                string[] parts = day.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                                // int.Parse throws a FormatException for a non-numeric day; the
                                // exception propagates after the finally block runs.
                                Days currentDay = (Days)int.Parse(parts[0]);

                                // Boxes are only ever checked here, never cleared, so days checked
                                // before the assignment stay checked. A number matching none of
                                // the five days checks no box, but its time is still applied.
                                if (currentDay == Days.Monday) chkMonday.Checked = true;
                                if (currentDay == Days.Tuesday) chkTuesday.Checked = true;
                                if (currentDay == Days.Wednesday) chkWednesday.Checked = true;
                                if (currentDay == Days.Thursday) chkThursday.Checked = true;
                                if (currentDay == Days.Friday) chkFriday.Checked = true;

                                // Every day entry sets the same picker, so the time of the last
                                // entry is the one kept.
                                dtpOccursOnce.Value = DateTime.Parse(parts[1]);
                            }
                        }
                        else if (config[2].Contains(","))
                        {
                            // This is interval
                            string[] times = config[2].Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);

                            int interval = int.Parse(times[0]);
                            // Sixty minutes or more is restored as hours using integer division:
                            // 120 gives 2 hours, 90 gives 1 hour. Below 60 the value goes to
                            // nudMinutes, which only accepts 15 to 55. Setting SelectedValue
                            // raises SelectedIndexChanged, and that handler updates _intervalUnit.
                            if (interval >= 60)
                            {
                                cboIntervalType.SelectedValue = (int)IntervalUnit.Hours;
                                // NumericUpDown throws ArgumentOutOfRangeException outside its
                                // Minimum and Maximum, so 1440 minutes or more (24 hours, above
                                // the limit of 23) fails here.
                                nudHours.Value = (interval / 60);
                            }
                            else
                            {
                                cboIntervalType.SelectedValue = (int)IntervalUnit.Minutes;
                                // An interval under 15 minutes throws here for the same reason.
                                nudMinutes.Value = interval;
                            }

                            // Only the time matters. DateTime.Parse of a bare time such as 8:00 AM
                            // gives today's date with that time.
                            dtpStartTime.Value = DateTime.Parse(times[1]);
                            dtpEndTime.Value = DateTime.Parse(times[2]);
                        }
                        else if (DateTime.Parse(config[2]) > DateTime.MinValue)
                        {
                            // running once
                            dtpOccursOnce.Value = DateTime.Parse(config[2]);
                        }
                        else
                            throw new Exception("Couldn't parse config string");
                    }

                }
                finally
                {
                    // Runs even when parsing throws or the value is empty. Until this setter has
                    // run once, RaiseConfigurationChangedEvent stays silent, so a host that never
                    // assigns ConfigurationString never receives ConfigurationChanged.
                    _finishedLoading = true;
                }
            }
        }

        /// <summary>
        /// IsManual and IsTaskScheduled always return opposite values.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsManual
        {
            get
            {
                // Both properties read the radio button directly rather than _frequency.
                return !IsTaskScheduled;
            }
        }

        public bool IsTaskScheduled
        {
            get
            {
                return !rdoManual.Checked;
            }
        }

        /// <summary>
        /// The getter formats with ToShortDateString in the current culture. When no end date is
        /// chosen the text contains 2525, which is what the setter looks for.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string DurationEndStr
        {
            get { return DurationEnd.ToShortDateString(); }
            set
            {
                DateTime endDate;
                
                if (value != string.Empty)
                {
                    // Stored "no end date" value. The picker gets a placeholder, the last day of
                    // the current month, and stays disabled through rdoNoEndDate.
                    if (value.Contains("2525"))
                    {
                        // change it to last day of the current month
                        dtpDurationEnd.Value = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.DaysInMonth(DateTime.Now.Year, DateTime.Now.Month));
                        rdoNoEndDate.Checked = true;
                    }
                    else
                    {
                        // Unparsable text falls back to 31 December of the current year, still
                        // with an explicit end date. Empty text leaves both the picker and the
                        // radio buttons unchanged.
                        if (DateTime.TryParse(value, out endDate))
                            dtpDurationEnd.Value = endDate;
                        else
                        {
                            dtpDurationEnd.Value = new DateTime(DateTime.Now.Year, 12, 31);
                        }
                        rdoEndDate.Checked = true;
                    }
                }
            }
        }

        /// <summary>
        /// The getter returns the picker's date in short-date form; unlike DurationEndStr, it has
        /// no marker value.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public string DurationStartStr
        {
            get { return DurationStart.ToShortDateString(); }
            set
            {
                DateTime endDate;
                // Empty or unparsable text falls back to the first day of the current month.
                if (DateTime.TryParse(value, out endDate))
                    dtpDurationStart.Value = endDate;
                else
                {
                    dtpDurationStart.Value = new DateTime(DateTime.Now.Year, DateTime.Now.Month, 1);
                }
            }
        }

        [System.ComponentModel.Browsable(false)]
        public bool AllowMultipleDailySchedule
        {
            get { return _allowMultipleDailyTasks; }
            // The Daily handler checks this flag again each time Daily is selected, and the Weekly
            // handler hides the panel whatever its value.
            set { _allowMultipleDailyTasks = value; pnlIntervalSchedule.Visible = value; }
        }

        #region Data retreival among controls
        /// <summary>
        /// Maps _frequency to the first part of the configuration. Manual gives an empty string,
        /// but the ConfigurationString getter returns before reaching this.
        /// </summary>
        private string Schedule
        {
            get
            {
                if (_frequency == Frequency.Manual) return string.Empty;
                else if (_frequency == Frequency.Daily) return "Daily";
                else if (_frequency == Frequency.Weekly) return "Weekly";
                else
                    throw new Exception("Could not read Schedule");
            }
        }

        /// <summary>
        /// Gives the time of day from dtpOccursOnce in the current culture's short time format, for
        /// example 9:00 AM. It is used for the once-daily time and for every weekly day entry.
        /// </summary>
        private string RunOnceTimeStr
        {
            get { return RunOnceTime.ToShortTimeString(); }
        }

        private DateTime RunOnceTime
        {
            get { return dtpOccursOnce.Value; }
        }

        private string IntervalMinutesStr
        {
            get { return IntervalMinutes.ToString(); }
        }

        private int IntervalMinutes
        {
            get
            {
                // Hours are stored as minutes: 3 hours gives 180. The largest value, 23 × 60 =
                // 1380, fits in Int16.
                if (_intervalUnit == IntervalUnit.Hours) return Convert.ToInt16(nudHours.Value * 60);
                else if (_intervalUnit == IntervalUnit.Minutes) return Convert.ToInt16(nudMinutes.Value);
                else throw new Exception("Can't extract interval data");
            }
        }

        private string StartTimeStr
        {
            get { return StartTime.ToShortTimeString(); }
        }

        private DateTime StartTime
        {
            get { return dtpStartTime.Value; }
        }

        private DateTime EndTime
        {
            get { return dtpEndTime.Value; }
        }

        private string EndTimeStr
        {
            get { return EndTime.ToShortTimeString(); }
        }

        private DateTime DurationEnd
        {
            get
            {
                // Year 2525 marks "no end date". The DurationEndStr setter recognises it by
                // finding "2525" in the text.
                if (rdoNoEndDate.Checked) return new DateTime(2525, 01, 01);
                else return dtpDurationEnd.Value;
            }
        }

        private DateTime DurationStart
        {
            get { return dtpDurationStart.Value; }
        }
        #endregion

        /// <summary>
        /// Write-only. It parses a frequency name case-insensitively and checks the matching radio
        /// button, whose handler then shows the right groups. "Manual" is parsed but checks no
        /// button, and any failure is wrapped in a new exception.
        /// </summary>
        private string FrequencyStr
        {
            set
            {
                try
                {
                    if (value != string.Empty)
                    {
                        _frequency = (Frequency)Enum.Parse(typeof(Frequency), value, true);
                        if (_frequency == Frequency.Daily) rdoDaily.Checked = true;
                        else if (_frequency == Frequency.Weekly) rdoWeekly.Checked = true;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Couldn't parse input frequency",ex);
                }
            }
        }

        /// <summary>
        /// The getter returns the member name of _interval, such as Once or Interval. The setter
        /// works like FrequencyStr, but for the Once/Interval radio pair.
        /// </summary>
        private string IntervalStr
        {
            get { return Enum.GetName(typeof(IntervalType), _interval); }
            set
            {
                try
                {
                    if (value != string.Empty)
                    {
                        _interval = (IntervalType)Enum.Parse(typeof(IntervalType), value, true);
                        if (_interval == IntervalType.Once) rdoOccursOnce.Checked = true;
                        else if (_interval == IntervalType.Interval) rdoOccursEvery.Checked = true;
                    }
                }
                catch (Exception ex)
                {
                    throw new Exception("Couldn't parse input Interval", ex);
                }
            }
        }


        private void RaiseConfigurationChangedEvent()
        {
            // ConfigurationString is only built when someone is subscribed and loading has
            // finished. Building it can throw if the state is inconsistent.
            if (ConfigurationChanged != null)
            {
                if (_finishedLoading) ConfigurationChanged(this, ConfigurationString);
            }
        }

        /// <summary>
        /// Binds data to the drop down menus
        /// </summary>
        private void BindDropDowns()
        {
            // Each item is a DictionaryEntry whose Key is the display text and whose Value is the
            // IntervalUnit number; DisplayMember and ValueMember name those two properties.
            ArrayList array = new ArrayList();

            // Value 0 means hours and 1 means minutes. The selection handler casts it to
            // IntervalUnit, and the ConfigurationString setter uses the same numbers.
            array.Add(new DictionaryEntry("Hour(s)", (int)IntervalUnit.Hours));
            array.Add(new DictionaryEntry("Minute(s)", (int)IntervalUnit.Minutes));
            
            cboIntervalType.DataSource = array;
            cboIntervalType.DisplayMember = "Key";
            cboIntervalType.ValueMember = "Value";

            //Reset to Blank
            cboIntervalType.SelectedIndex = -1;
            // Going through -1 first makes index 0 a real change. The selection handler therefore
            // runs, its -1 guard skipping the first step, and sets _intervalUnit and the visible
            // spinner.
            cboIntervalType.SelectedIndex = 0;
        }

        /// <summary>
        /// Set the default values for the controls
        /// </summary>
        private void SetDefaults()
        {
            // Checking Occurs once also unchecks rdoOccursEvery through its handler and enables
            // only the once picker.
            rdoOccursOnce.Checked = true;
            // SelectedValue needs the bound DataSource. Selecting Hours sets _intervalUnit through
            // the selection handler.
            cboIntervalType.SelectedValue = (int)IntervalUnit.Hours;
            dtpOccursOnce.Value = DateTime.Now;
            dtpStartTime.Value = DateTime.Now;
            // Only the time of day of this picker is written to the configuration.
            dtpEndTime.Value = new DateTime(2525, 1, 1, 23, 59, 59);
            // Disables the end-date picker through rdoNoEndDate's handler.
            rdoNoEndDate.Checked = true;
            DateTime d = DateTime.Now;
            // The start defaults to the first of this month and the end to 31 December; the end
            // value is used only once rdoEndDate is chosen.
            dtpDurationStart.Value = new DateTime(d.Year, d.Month, 1);
            dtpDurationEnd.Value = new DateTime(d.Year, 12, 31);
            // Checked last so _frequency ends as Manual and the schedule groups end hidden.
            rdoManual.Checked = true;
        }

        #region Event Handlers

        private void rdoManual_CheckedChanged(object sender, System.EventArgs e)
        {
            // Every schedule group stays hidden while Manual is checked.
            gbDaily.Visible = !rdoManual.Checked;
            gbWeeklyScheduler.Visible = !rdoManual.Checked;
            gbDuration.Visible = !rdoManual.Checked;
            _frequency = Frequency.Manual;

            RaiseConfigurationChangedEvent();
        }

        private void rdoDaily_CheckedChanged(object sender, System.EventArgs e)
        {
            gbDaily.Visible = rdoDaily.Checked;
            gbWeeklyScheduler.Visible = !rdoDaily.Checked;
            gbDuration.Visible = rdoDaily.Checked;
            // Shows the interval panel only for Daily, and only when AllowMultipleDailySchedule
            // permits it.
            pnlIntervalSchedule.Visible = (rdoDaily.Checked & _allowMultipleDailyTasks);
            // Selecting Daily resets the daily choice to Occurs once. Unchecking Daily sets
            // rdoOccursOnce false, and its handler then checks rdoOccursEvery.
            rdoOccursOnce.Checked = rdoDaily.Checked;
            _frequency = Frequency.Daily;

            RaiseConfigurationChangedEvent();
        }

        private void rdoWeekly_CheckedChanged(object sender, System.EventArgs e)
        {
            gbDaily.Visible = rdoWeekly.Checked;
            gbWeeklyScheduler.Visible = rdoWeekly.Checked;
            gbDuration.Visible = rdoWeekly.Checked;
            // Weekly runs only at a single time of day, so the interval option is hidden.
            pnlIntervalSchedule.Visible = !rdoWeekly.Checked;
            // Weekly entries carry only RunOnceTime, so Occurs once is forced on whenever Weekly
            // is selected.
            rdoOccursOnce.Checked = rdoWeekly.Checked;
            _frequency = Frequency.Weekly;

            RaiseConfigurationChangedEvent();
        }

        private void rdoOccursOnce_CheckedChanged(object sender, System.EventArgs e)
        {
            // rdoOccursOnce sits in gbDaily and rdoOccursEvery in pnlIntervalSchedule, so WinForms
            // does not group them. These two handlers keep them mutually exclusive.
            pnlOccursOnce.Enabled = rdoOccursOnce.Checked;
            pnlOccursEvery.Enabled = !rdoOccursOnce.Checked;
            rdoOccursEvery.Checked = !rdoOccursOnce.Checked;
            _interval = rdoOccursOnce.Checked ? IntervalType.Once : IntervalType.Interval;

            RaiseConfigurationChangedEvent();
        }

        private void rdoOccursEvery_CheckedChanged(object sender, System.EventArgs e)
        {
            pnlOccursEvery.Enabled = rdoOccursEvery.Checked;
            pnlOccursOnce.Enabled = !rdoOccursEvery.Checked;
            rdoOccursOnce.Checked = !rdoOccursEvery.Checked;
            _interval = rdoOccursEvery.Checked ? IntervalType.Interval : IntervalType.Once;

            RaiseConfigurationChangedEvent();
        }

        /// <summary>
        /// Switches which spinner is shown and then records the unit that IntervalMinutes reads.
        /// </summary>
        private void cboIntervalType_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (cboIntervalType.SelectedIndex == -1)
                return;

            // The chosen NumericUpDown is moved to the same spot, so the two share one place on
            // the panel.
            int selectedValue = Convert.ToInt32(((DictionaryEntry)cboIntervalType.SelectedItem).Value);
            if (selectedValue == (int)IntervalUnit.Hours)
            {
                nudMinutes.Enabled = nudMinutes.Visible = false;
                nudHours.Enabled = nudHours.Visible = true;
                nudHours.Location = new System.Drawing.Point(5, 5);
                nudHours.BringToFront();
            }
            else if (selectedValue == (int)IntervalUnit.Minutes)
            {
                nudHours.Enabled = nudHours.Visible = false;
                nudMinutes.Enabled = nudMinutes.Visible = true;
                nudMinutes.Location = new System.Drawing.Point(5, 5);
                nudHours.BringToFront();
            }

            // The cast relies on the item values being IntervalUnit numbers, as BindDropDowns sets
            // them.
            _intervalUnit = (IntervalUnit)selectedValue;
            RaiseConfigurationChangedEvent();
        }

        /// <summary>
        /// Enables the end-date picker so an explicit date can be entered. rdoEndDate and
        /// rdoNoEndDate share gbDuration, so WinForms keeps them exclusive.
        /// </summary>
        private void rdoEndDate_CheckedChanged(object sender, System.EventArgs e)
        {
            dtpDurationEnd.Enabled = true;

            RaiseConfigurationChangedEvent();
        }

        private void rdoNoEndDate_CheckedChanged(object sender, System.EventArgs e)
        {
            // The picker is disabled because DurationEnd then returns the year 2525 marker instead
            // of the picker's value.
            dtpDurationEnd.Enabled = false;

            RaiseConfigurationChangedEvent();
        }

        /// <summary>
        /// Shared by the weekday boxes, the spinners and every date picker. Changes to the duration
        /// pickers also raise the event, even though the configuration string leaves them out.
        /// </summary>
        private void Control_ValueChanged(object sender, System.EventArgs e)
        {
            RaiseConfigurationChangedEvent();
        }

        #endregion
    }
}
