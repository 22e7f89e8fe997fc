/*
 * Runs a Windows Forms screen for entering the hours one employee worked on one client's work item
 * on a chosen day, and saves each entry as a Movimentos row over a SQL Server Compact connection
 * that the caller supplies. The constructor stores the three codes, shows their descriptions in
 * the footer and fills the observation picker from the observacoes table. Load hooks up the picker
 * and computes the day, month and work totals for the calendar's initial day. Changing either time
 * recomputes Total, and picking a day refreshes the totals and the bolded dates. Gravar checks
 * Total, runs three inserts in one transaction and, on commit, resets the inputs and refreshes the
 * totals.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Data.Sql;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Data.SqlTypes;



namespace AllaVo
{
	/// <summary>
	/// Descrição resumida de ObrasLancar.
	/// </summary>
	public class formObrasLancar : System.Windows.Forms.Form
	{
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.MainMenu mainMenu1;
		private System.Windows.Forms.MenuItem menuGravar;
		private System.Windows.Forms.MenuItem menuCancelar;
		private System.Windows.Forms.Label lblEmpregado;
		private System.Windows.Forms.Label lblObra;
		private System.Windows.Forms.Label lblCliente;
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabPage1;
		private AllaVo.Valor evalTotal;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.DateTimePicker edatFIm;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.DateTimePicker edatInicio;
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.TextBox txtObservacoes;
		private AllaVo.esel eselObservacoes;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.MonthCalendar edatData;
		private System.Windows.Forms.Label lblTotalHoras;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label lblTotalHorasMes;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label lblTotalHorasObra;
		private System.Windows.Forms.Label label8;
		/// <summary>
		/// Shared connection from the caller, used by every query and by the save transaction. This
		/// form neither opens nor closes it, so it must already be open when the constructor runs,
		/// because CarregaOBS reads from it straight away.
		/// </summary>
		private System.Data.SqlServerCe.SqlCeConnection conn;


		/// <summary>
		/// Releases only the designer container. The shared connection stays with the caller.
		/// </summary>
		protected override void Dispose ( bool disposing )
		{
			if( disposing && components != null)
				components.Dispose();
			base.Dispose( disposing );
		}



        /// <summary>
        /// Codes that key every insert and every total query. The matching descriptions passed to
        /// the constructor are only shown in the footer labels and are not kept. The employee code
        /// is bound at 4 characters, and the client and work codes at 10.
        /// </summary>
        private string m_cliente = "";
        private string m_obra = "";
        private string m_empregado = "";

		/// <summary>
		/// Order matters here: InitializeComponent has to create the labels and eselObservacoes
		/// before they are used, and conn has to be assigned before CarregaOBS runs its query.
		/// </summary>
		public formObrasLancar ( SqlCeConnection connection , string cliente , string clientedescricao , string obra , string obradescricao , string empregado , string empregadodescricao)
		{
			InitializeComponent();

			m_cliente=cliente;
			m_obra=obra;
			m_empregado=empregado;

			lblCliente.Text=string.Format("CL:{0}",clientedescricao);
			lblObra.Text=string.Format("OB:{0}",obradescricao);
			lblEmpregado.Text=string.Format("EM:{0}",empregadodescricao);

			conn=connection;

			CarregaOBS();
		}

        /// <summary>
        /// Builds two tabs. Lançamento holds the calendar, the start and end time pickers, Total
        /// and the three total labels. Observações holds the picker and the free-text box. The
        /// client, work and employee labels sit below the tab control, outside both tabs.
        /// </summary>
        private void InitializeComponent ( )
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.menuGravar = new System.Windows.Forms.MenuItem();
            this.menuCancelar = new System.Windows.Forms.MenuItem();
            this.lblEmpregado = new System.Windows.Forms.Label();
            this.lblObra = new System.Windows.Forms.Label();
            this.lblCliente = new System.Windows.Forms.Label();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabPage1 = new System.Windows.Forms.TabPage();
            this.lblTotalHorasObra = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.lblTotalHorasMes = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.lblTotalHoras = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.edatData = new System.Windows.Forms.MonthCalendar();
            this.evalTotal = new AllaVo.Valor();
            this.label3 = new System.Windows.Forms.Label();
            this.edatFIm = new System.Windows.Forms.DateTimePicker();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.edatInicio = new System.Windows.Forms.DateTimePicker();
            this.tabPage2 = new System.Windows.Forms.TabPage();
            this.txtObservacoes = new System.Windows.Forms.TextBox();
            this.eselObservacoes = new AllaVo.esel();
            this.label4 = new System.Windows.Forms.Label();
            this.tabControl1.SuspendLayout();
            this.tabPage1.SuspendLayout();
            this.tabPage2.SuspendLayout();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.menuGravar);
            this.mainMenu1.MenuItems.Add(this.menuCancelar);
            // 
            // menuGravar
            // 
            this.menuGravar.Text = "Gravar";
            this.menuGravar.Click += new System.EventHandler(this.menuGravar_Click);
            // 
            // menuCancelar
            // 
            this.menuCancelar.Text = "Cancelar";
            this.menuCancelar.Click += new System.EventHandler(this.menuCancelar_Click);
            // 
            // lblEmpregado
            // 
            this.lblEmpregado.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblEmpregado.BackColor = System.Drawing.SystemColors.Info;
            this.lblEmpregado.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.lblEmpregado.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblEmpregado.Location = new System.Drawing.Point(0, 252);
            this.lblEmpregado.Name = "lblEmpregado";
            this.lblEmpregado.Size = new System.Drawing.Size(240, 16);
            // 
            // lblObra
            // 
            this.lblObra.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblObra.BackColor = System.Drawing.SystemColors.Info;
            this.lblObra.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.lblObra.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblObra.Location = new System.Drawing.Point(0, 235);
            this.lblObra.Name = "lblObra";
            this.lblObra.Size = new System.Drawing.Size(240, 16);
            // 
            // lblCliente
            // 
            this.lblCliente.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblCliente.BackColor = System.Drawing.SystemColors.Info;
            this.lblCliente.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.lblCliente.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblCliente.Location = new System.Drawing.Point(0, 218);
            this.lblCliente.Name = "lblCliente";
            this.lblCliente.Size = new System.Drawing.Size(240, 16);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabPage1);
            this.tabControl1.Controls.Add(this.tabPage2);
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(240, 212);
            this.tabControl1.TabIndex = 11;
            // 
            // tabPage1
            // 
            this.tabPage1.Controls.Add(this.lblTotalHorasObra);
            this.tabPage1.Controls.Add(this.label8);
            this.tabPage1.Controls.Add(this.lblTotalHorasMes);
            this.tabPage1.Controls.Add(this.label6);
            this.tabPage1.Controls.Add(this.lblTotalHoras);
            this.tabPage1.Controls.Add(this.label7);
            this.tabPage1.Controls.Add(this.edatData);
            this.tabPage1.Controls.Add(this.evalTotal);
            this.tabPage1.Controls.Add(this.label3);
            this.tabPage1.Controls.Add(this.edatFIm);
            this.tabPage1.Controls.Add(this.label2);
            this.tabPage1.Controls.Add(this.label1);
            this.tabPage1.Controls.Add(this.edatInicio);
            this.tabPage1.Location = new System.Drawing.Point(0, 0);
            this.tabPage1.Name = "tabPage1";
            this.tabPage1.Size = new System.Drawing.Size(240, 189);
            this.tabPage1.Text = "Lançamento";
            // 
            // lblTotalHorasObra
            // 
            this.lblTotalHorasObra.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTotalHorasObra.BackColor = System.Drawing.SystemColors.Info;
            this.lblTotalHorasObra.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.lblTotalHorasObra.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblTotalHorasObra.Location = new System.Drawing.Point(53, 146);
            this.lblTotalHorasObra.Name = "lblTotalHorasObra";
            this.lblTotalHorasObra.Size = new System.Drawing.Size(63, 19);
            this.lblTotalHorasObra.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label8
            // 
            this.label8.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label8.Location = new System.Drawing.Point(3, 146);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(44, 19);
            this.label8.Text = "H. Obr :";
            // 
            // lblTotalHorasMes
            // 
            this.lblTotalHorasMes.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTotalHorasMes.BackColor = System.Drawing.SystemColors.Info;
            this.lblTotalHorasMes.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.lblTotalHorasMes.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblTotalHorasMes.Location = new System.Drawing.Point(172, 167);
            this.lblTotalHorasMes.Name = "lblTotalHorasMes";
            this.lblTotalHorasMes.Size = new System.Drawing.Size(63, 19);
            this.lblTotalHorasMes.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label6
            // 
            this.label6.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label6.Location = new System.Drawing.Point(122, 167);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(44, 19);
            this.label6.Text = "H.Mês :";
            // 
            // lblTotalHoras
            // 
            this.lblTotalHoras.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lblTotalHoras.BackColor = System.Drawing.SystemColors.Info;
            this.lblTotalHoras.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Bold);
            this.lblTotalHoras.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.lblTotalHoras.Location = new System.Drawing.Point(172, 146);
            this.lblTotalHoras.Name = "lblTotalHoras";
            this.lblTotalHoras.Size = new System.Drawing.Size(63, 19);
            this.lblTotalHoras.TextAlign = System.Drawing.ContentAlignment.TopRight;
            // 
            // label7
            // 
            this.label7.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.label7.Location = new System.Drawing.Point(122, 146);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(44, 19);
            this.label7.Text = "H. Dia :";
            // 
            // edatData
            // 
            this.edatData.Font = new System.Drawing.Font("Tahoma", 8F, System.Drawing.FontStyle.Regular);
            this.edatData.Location = new System.Drawing.Point(3, 1);
            // Only one day can be selected, so SelectionStart is the whole selection that the save
            // code and the totals code read.
            this.edatData.MaxSelectionCount = 1;
            this.edatData.Name = "edatData";
            this.edatData.ShowToday = false;
            this.edatData.Size = new System.Drawing.Size(163, 149);
            this.edatData.TabIndex = 0;
            this.edatData.DateChanged += new System.Windows.Forms.DateRangeEventHandler(this.edatData_DateChanged);
            // 
            // evalTotal
            // 
            this.evalTotal.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.evalTotal.Decimais = 2;
            this.evalTotal.Location = new System.Drawing.Point(172, 117);
            this.evalTotal.Name = "evalTotal";
            this.evalTotal.Size = new System.Drawing.Size(63, 22);
            this.evalTotal.TabIndex = 3;
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.Location = new System.Drawing.Point(172, 98);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(60, 20);
            this.label3.Text = "Total :";
            // 
            // edatFIm
            // 
            this.edatFIm.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            // Time-only picker. Only HH:mm of its value is saved, but calculatotal subtracts the
            // full DateTime values, so both pickers must keep the same date part. Here and in
            // menuGravar_Click they are given the same fixed value.
            this.edatFIm.CustomFormat = "HH:mm";
            this.edatFIm.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.edatFIm.Location = new System.Drawing.Point(172, 66);
            this.edatFIm.Name = "edatFIm";
            this.edatFIm.ShowUpDown = true;
            this.edatFIm.Size = new System.Drawing.Size(63, 22);
            this.edatFIm.TabIndex = 2;
            // This value is set before the ValueChanged handler is attached on the next line, so
            // it does not trigger calculatotal while the form is being built.
            this.edatFIm.Value = new System.DateTime(2007, 7, 26, 0, 0, 0, 0);
            this.edatFIm.ValueChanged += new System.EventHandler(this.edatFIm_ValueChanged);
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(172, 48);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(60, 20);
            this.label2.Text = "Fim :";
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(172, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 15);
            this.label1.Text = "Início :";
            // 
            // edatInicio
            // 
            this.edatInicio.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.edatInicio.CustomFormat = "HH:mm";
            this.edatInicio.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.edatInicio.Location = new System.Drawing.Point(172, 18);
            this.edatInicio.Name = "edatInicio";
            this.edatInicio.ShowUpDown = true;
            this.edatInicio.Size = new System.Drawing.Size(63, 22);
            this.edatInicio.TabIndex = 1;
            this.edatInicio.Value = new System.DateTime(2007, 7, 26, 0, 0, 0, 0);
            this.edatInicio.ValueChanged += new System.EventHandler(this.edatInicio_ValueChanged);
            // 
            // tabPage2
            // 
            this.tabPage2.Controls.Add(this.txtObservacoes);
            this.tabPage2.Controls.Add(this.eselObservacoes);
            this.tabPage2.Controls.Add(this.label4);
            this.tabPage2.Location = new System.Drawing.Point(0, 0);
            this.tabPage2.Name = "tabPage2";
            this.tabPage2.Size = new System.Drawing.Size(240, 189);
            this.tabPage2.Text = "Observações";
            // 
            // txtObservacoes
            // 
            this.txtObservacoes.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
                        | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.txtObservacoes.Location = new System.Drawing.Point(4, 47);
            // 100 characters matches the NChar size of the @observacoes parameter in both inserts
            // in menuGravar_Click.
            this.txtObservacoes.MaxLength = 100;
            this.txtObservacoes.Name = "txtObservacoes";
            this.txtObservacoes.Size = new System.Drawing.Size(233, 21);
            this.txtObservacoes.TabIndex = 1;
            // 
            // eselObservacoes
            // 
            this.eselObservacoes.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.eselObservacoes.Location = new System.Drawing.Point(4, 24);
            this.eselObservacoes.Name = "eselObservacoes";
            this.eselObservacoes.Size = new System.Drawing.Size(233, 20);
            this.eselObservacoes.TabIndex = 0;
            // 
            // label4
            // 
            this.label4.Location = new System.Drawing.Point(3, 9);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(82, 20);
            this.label4.Text = "Observações:";
            // 
            // formObrasLancar
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.AutoScroll = true;
            this.ClientSize = new System.Drawing.Size(240, 268);
            this.ControlBox = false;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.lblCliente);
            this.Controls.Add(this.lblObra);
            this.Controls.Add(this.lblEmpregado);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "formObrasLancar";
            this.Text = "Obras - Lançamento";
            this.ClientSize = new System.Drawing.Size(240, 268);
            // Loading is left until the form loads, so the SelChange hookup and the first totals
            // run after the constructor has filled the picker list.
            this.Load += new System.EventHandler(this.formObrasLancar_Load);
            this.tabControl1.ResumeLayout(false);
            this.tabPage1.ResumeLayout(false);
            this.tabPage2.ResumeLayout(false);
            this.ResumeLayout(false);

        }



		/// <summary>
		/// CalculaHorasAcumuladas runs once here so the totals and the bolded dates match the
		/// calendar's initial day before the user picks another one.
		/// </summary>
		private void formObrasLancar_Load(object sender, System.EventArgs e)
		{
			eselObservacoes.SelChange+=new SelChangeHandler(eselObservacoes_SelChange);

			CalculaHorasAcumuladas();

		}


		/// <summary>
		/// Copies the picked observation into the text box only while the box is empty. A pick
		/// therefore never overwrites typed text, and to take a different pick the user has to
		/// clear the box first.
		/// </summary>
		private void eselObservacoes_SelChange()
		{
			if (txtObservacoes.Text.Length == 0) 
			{
				txtObservacoes.Text=eselObservacoes.Texto;
			}
		}



		/// <summary>
		/// Setting DialogResult closes a form shown with ShowDialog and tells the caller the screen
		/// was cancelled. Gravar never sets it, so the form stays open for further entries after
		/// each save.
		/// </summary>
		private void menuCancelar_Click(object sender, System.EventArgs e)
		{		
			DialogResult =DialogResult.Cancel;
		}


		/// <summary>
		/// Builds the picker list as index:text; pairs in sorted order. For example, rows B and A
		/// give "0:A;1:B;". Each index is the row's position in that order, not a key stored in the
		/// table. Trim drops surrounding blanks, such as padding in fixed-width text.
		/// </summary>
		private void CarregaOBS()
		{
			StringBuilder sel = new StringBuilder();

			SqlCeCommand cmd =new SqlCeCommand();
			cmd.Connection=conn;

			cmd.CommandText="Select observacoes from observacoes order by observacoes";
			SqlCeDataReader dr=cmd.ExecuteReader();

			int i=0;

			while (dr.Read()) 
			{
				sel.Append(i.ToString());
				sel.Append(":");
				sel.Append(dr["observacoes"].ToString().Trim());
				sel.Append(";");
				i++;
			}
			dr.Close();
			dr.Dispose();
			cmd.Dispose();

			// The list is handed over in one assignment after the reader is closed. It is only
			// rebuilt when the form is constructed, so observations saved during this session do
			// not appear in the picker until the form is opened again.
			eselObservacoes.Lista=sel.ToString();
		}


		/// <summary>
		/// Saves one entry. The Movimentos insert decides the outcome. If it fails, its error is
		/// shown, the whole transaction is rolled back, including the two follow-up inserts, and the
		/// inputs are kept. Failures in those follow-up inserts are swallowed and do not stop the
		/// commit.
		/// </summary>
		private void menuGravar_Click(object sender, System.EventArgs e)
		{
			try 
			{	

				// Only the hour and minute of each picker and the calendar day as yyyy-MM-dd are
				// stored, all as text. For example, picking 08:30 and 17:00 gives ini "08:30" and
				// fim "17:00", each 5 characters long to fit the NChar 5 parameters.
				string vIni=this.edatInicio.Value.ToString("HH:mm");
				string vFim=this.edatFIm.Value.ToString("HH:mm");
				string vdata=this.edatData.SelectionStart.ToString("yyyy-MM-dd");
				// The value saved is whatever evalTotal holds: either typed by the user or
				// computed by calculatotal from the two times.
				Double vtotal=this.evalTotal.Val;
				// A new GUID is made for each save, so two entries with identical fields still get
				// distinct guid values. Its standard string form is 36 characters, within the
				// NChar 40 parameter.
				string guid=System.Guid.NewGuid().ToString();

				// Both checks run before the transaction is opened, so a rejected entry leaves
				// nothing to roll back and keeps every input as entered.
				if (vtotal == 0) 
				{				
					MessageBox.Show(string.Format("Não pode lançar a zero!."), "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
					evalTotal.Focus();
					return;
				}

				if (vtotal < 0) 
				{				
					MessageBox.Show(string.Format("Não pode lançar negativos!."), "Atenção", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
					evalTotal.Focus();
					return;
				}
			
				// All three inserts run on this one command and this transaction. The command is
				// reused, which is why each later insert clears Parameters before adding its own.
				SqlCeTransaction trans=conn.BeginTransaction();

				SqlCeCommand cmd=new SqlCeCommand();
				cmd.Connection=conn;
				cmd.Transaction=trans;
				bool resultado=true;

				// enviadoecn is written as the literal 'N' for every new row. Only the other
				// columns come from parameters.
				cmd.CommandText="Insert into Movimentos (cliente,obra,empregado,data,ini,fim,total,observacoes,enviadoecn,guid) values (@cliente,@obra,@empregado,@data,@ini,@fim,@total,@observacoes,'N',@guid)";				
				cmd.Parameters.Add("@cliente",SqlDbType.NChar,10).Value=m_cliente;
				cmd.Parameters.Add("@obra",SqlDbType.NChar,10).Value=m_obra;
				cmd.Parameters.Add("@empregado",SqlDbType.NChar,4).Value=m_empregado;
				cmd.Parameters.Add("@ini",SqlDbType.NChar,5).Value=vIni;
				cmd.Parameters.Add("@fim",SqlDbType.NChar,5).Value=vFim;
				cmd.Parameters.Add("@data",SqlDbType.NChar,10).Value=vdata;
				// Hours are stored in a Money column. For example, 08:30 to 17:00 gives 8.5.
				cmd.Parameters.Add("@total",SqlDbType.Money).Value=vtotal;
				cmd.Parameters.Add("@observacoes",SqlDbType.NChar,100).Value=this.txtObservacoes.Text;
				cmd.Parameters.Add("@guid",SqlDbType.NChar,40).Value=guid;
					
				// This failure is shown and recorded in resultado instead of being thrown. The code
				// then carries on to the other inserts, and the Commit/Rollback choice is made
				// afterwards.
				try 
				{
					cmd.ExecuteNonQuery();
					
				} 
				catch (Exception err) 
				{
					resultado=false;
					MessageBox.Show(err.Message, "ERRO", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2 );
				}

				try 
				{
					// Saves the trimmed observation text as a new row for the picker table. It
					// runs on every save, even when the text came from the picker or is empty, and
					// any failure is discarded by the catch below.
					cmd.CommandText="Insert into observacoes (observacoes) values (@observacoes)";
					cmd.Parameters.Clear();
					cmd.Parameters.Add("@observacoes",SqlDbType.NChar,100).Value=this.txtObservacoes.Text.Trim();
					cmd.ExecuteNonQuery();
				} 
				catch (Exception teste) 
				{string error=teste.Message;}

				try 
				{
					cmd.Parameters.Clear();
					// Records the employee and work pair on every save. Because the catch below
					// ignores any exception, whatever the table does with a repeated pair cannot
					// stop the commit.
					cmd.CommandText="Insert into ObrasEmpregadosHist (empregado,obranumero) values (@empregado,@obranumero)";
					cmd.Parameters.Add("@obranumero",SqlDbType.NChar,10).Value=m_obra;
					cmd.Parameters.Add("@empregado",SqlDbType.NChar,4).Value=m_empregado;
					cmd.ExecuteNonQuery();
				} 
				catch (Exception) 
				{
					//não foi
				}


				// The commit depends only on the Movimentos insert. The two follow-up inserts
				// never change resultado.
				if (resultado == true) 
				{
					trans.Commit();
				} 
				else 
				{
					trans.Rollback();
				}

				cmd.Dispose();

					

				// A rolled back entry keeps its inputs, so it can be saved again.
				if (resultado == false) 
				{
					return;
				}

				// Runs only after a commit. Setting edatInicio fires calculatotal against the old
				// end time; for example, an end of 17:00 briefly gives a Total of 17. Setting
				// edatFIm to the same value then gives 0, and evalTotal is also set to 0
				// explicitly. The calendar day is kept, so another entry for the same day can
				// follow.
				this.txtObservacoes.Text="";
				this.edatInicio.Value =new DateTime(2007, 7, 26, 0, 0, 0, 0);
				this.edatFIm.Value   =new DateTime(2007, 7, 26, 0, 0, 0, 0);
				this.evalTotal.Val=0;

				// Refreshes the totals so that the day, month and work figures and the bolded
				// dates include the row just committed.
				CalculaHorasAcumuladas();

				tabControl1.SelectedIndex=0;
				this.edatData.Focus();


			} 
			catch (Exception err) 
			{
				MessageBox.Show(err.Message, "ERRO", MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2 );
			}
			
		}


		/// <summary>
		/// Total is the span between the two pickers in hours, with fractions. For example, 08:30
		/// to 17:15 gives 8.75, and 08:00 to 08:20 gives about 0.333. Equal times give 0, which
		/// Gravar then rejects. An end before the start leaves Total at its previous value instead
		/// of going negative.
		/// </summary>
		private void calculatotal()
		{
			DateTime dtInicio;
			DateTime dtFim;

			dtInicio=this.edatInicio.Value;
			dtFim=this.edatFIm.Value;

			TimeSpan result= dtFim-dtInicio;

			if (result.TotalHours < 0) 
			{
				return;
			}

			this.evalTotal.Val=result.TotalHours;
		}


		/// <summary>
		/// Either time changing recomputes Total, replacing any value the user typed into
		/// evalTotal.
		/// </summary>
		private void edatInicio_ValueChanged(object sender, System.EventArgs e)
		{
			calculatotal();
		}

		private void edatFIm_ValueChanged(object sender, System.EventArgs e)
		{
			calculatotal();
		}


		/// <summary>
		/// Runs four queries for the employee on one command, clearing the parameters between them.
		/// It gets the day total across all works, the month total across all works, the all-time
		/// total for this work only, and the distinct days with entries in the selected month. The
		/// month match compares text positions in data, so it depends on rows being stored as
		/// yyyy-MM-dd, which is the format menuGravar_Click writes.
		/// </summary>
		private void CalculaHorasAcumuladas()
		{
			string vdata=this.edatData.SelectionStart.ToString("yyyy-MM-dd");

			SqlCeCommand cmd=new SqlCeCommand();
			cmd.Connection=conn;

			cmd.CommandText="Select sum(total) as soma from movimentos where empregado=@empregado and data=@data";
			cmd.Parameters.Add("@empregado",SqlDbType.NChar,4).Value=m_empregado;
			cmd.Parameters.Add("@data",SqlDbType.NChar,10).Value=vdata;

			// In SQL, SUM over no matching rows yields NULL, and ExecuteScalar returns that as
			// DBNull. The result is therefore passed through MainMod.drdouble instead of being
			// cast directly.
			double totalHoras=MainMod.drdouble(cmd.ExecuteScalar());
			
			cmd.Parameters.Clear();

			// SQL substring is 1-based, so characters 6 and 7 of "yyyy-MM-dd" are the month
			// digits and 1 to 4 the year. The C# Substring(5,2) and Substring(0,4) are 0-based and
			// pick the same characters from vdata.
			cmd.CommandText="Select sum(total) as soma from movimentos where empregado=@empregado and substring(data,6,2)=@mes and substring(data,1,4)=@ano";
			cmd.Parameters.Add("@empregado",SqlDbType.NChar,4).Value=m_empregado;
			cmd.Parameters.Add("@mes",SqlDbType.NChar,2).Value=vdata.Substring(5,2);
			cmd.Parameters.Add("@ano",SqlDbType.NChar,4).Value=vdata.Substring(0,4);

			double totalHorasMes=MainMod.drdouble(cmd.ExecuteScalar());
			
			cmd.Parameters.Clear();

			cmd.CommandText="Select sum(total) as soma from movimentos where empregado=@empregado and obra=@obra";
			cmd.Parameters.Add("@empregado",SqlDbType.NChar,4).Value=m_empregado;
			cmd.Parameters.Add("@obra",SqlDbType.NChar,10).Value=m_obra;

			double totalHorasObra=MainMod.drdouble(cmd.ExecuteScalar());

			// All three totals are written together, after every query has run, using the shared
			// format string from MainMod.
			this.lblTotalHoras.Text=totalHoras.ToString(MainMod.Config_Format_DecimaisGeral);
			this.lblTotalHorasMes.Text=totalHorasMes.ToString(MainMod.Config_Format_DecimaisGeral);
			this.lblTotalHorasObra.Text=totalHorasObra.ToString(MainMod.Config_Format_DecimaisGeral);
			

			cmd.Parameters.Clear();
			// Only the days are needed, not sums, so DISTINCT gives one row per day that has at
			// least one entry for this employee in the selected month, across all works.
			cmd.CommandText="Select distinct data from movimentos where empregado=@empregado and substring(data,6,2)=@mes and substring(data,1,4)=@ano";
			cmd.Parameters.Add("@empregado",SqlDbType.NChar,4).Value=m_empregado;
			cmd.Parameters.Add("@mes",SqlDbType.NChar,2).Value=vdata.Substring(5,2);
			cmd.Parameters.Add("@ano",SqlDbType.NChar,4).Value=vdata.Substring(0,4);

			DataTable dt=new DataTable();
			SqlCeDataAdapter da=new SqlCeDataAdapter(cmd);

			da.Fill(dt);

			// The array is sized from the row count, so each row fills exactly one slot in order.
			DateTime[] datas=new DateTime[dt.Rows.Count];

			int x=0;
			foreach (DataRow dr in dt.Rows) 
			{
				// The stored yyyy-MM-dd text is parsed back into a DateTime so the calendar can
				// bold that day.
				datas[x]=Convert.ToDateTime(dr["data"]);
				x++;
			}
			
			dt.Dispose();
			da.Dispose();

			// Assigning the array replaces the previous bolded set rather than adding to it, so
			// only days from the month of the current selection are bolded.
			this.edatData.BoldedDates=datas;

			cmd.Dispose();
		}

		/// <summary>
		/// Fires on each selection change, so every day the user picks reruns all four queries
		/// against the connection.
		/// </summary>
		private void edatData_DateChanged(object sender, System.Windows.Forms.DateRangeEventArgs e)
		{
			CalculaHorasAcumuladas();
		}
	}
}
