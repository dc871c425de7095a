namespace SimplePackingDesctop.Controls {
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class SingleModeControl {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal SingleModeControl() {
        }
        
        /// <summary>
        ///   Возврат кэшированного экземпляра ResourceManager, используемого этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SimplePackingDesctop.Controls.SingleModeControl", typeof(SingleModeControl).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Font.
        /// </summary>
        internal static System.Drawing.Font bttnBoxClose_Font {
            get {
                object obj = ResourceManager.GetObject("bttnBoxClose.Font", resourceCulture);
                return ((System.Drawing.Font)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.ImeMode.
        /// </summary>
        internal static System.Windows.Forms.ImeMode bttnBoxClose_ImeMode {
            get {
                object obj = ResourceManager.GetObject("bttnBoxClose.ImeMode", resourceCulture);
                return ((System.Windows.Forms.ImeMode)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point bttnBoxClose_Location {
            get {
                object obj = ResourceManager.GetObject("bttnBoxClose.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size bttnBoxClose_Size {
            get {
                object obj = ResourceManager.GetObject("bttnBoxClose.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int bttnBoxClose_TabIndex {
            get {
                object obj = ResourceManager.GetObject("bttnBoxClose.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.String.
        /// </summary>
        internal static string bttnBoxClose_Text {
            get {
                return ResourceManager.GetString("bttnBoxClose.Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.TextImageRelation.
        /// </summary>
        internal static System.Windows.Forms.TextImageRelation bttnBoxClose_TextImageRelation {
            get {
                object obj = ResourceManager.GetObject("bttnBoxClose.TextImageRelation", resourceCulture);
                return ((System.Windows.Forms.TextImageRelation)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Font.
        /// </summary>
        internal static System.Drawing.Font bttnCancel_Font {
            get {
                object obj = ResourceManager.GetObject("bttnCancel.Font", resourceCulture);
                return ((System.Drawing.Font)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.ImeMode.
        /// </summary>
        internal static System.Windows.Forms.ImeMode bttnCancel_ImeMode {
            get {
                object obj = ResourceManager.GetObject("bttnCancel.ImeMode", resourceCulture);
                return ((System.Windows.Forms.ImeMode)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point bttnCancel_Location {
            get {
                object obj = ResourceManager.GetObject("bttnCancel.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size bttnCancel_Size {
            get {
                object obj = ResourceManager.GetObject("bttnCancel.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int bttnCancel_TabIndex {
            get {
                object obj = ResourceManager.GetObject("bttnCancel.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.String.
        /// </summary>
        internal static string bttnCancel_Text {
            get {
                return ResourceManager.GetString("bttnCancel.Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.TextImageRelation.
        /// </summary>
        internal static System.Windows.Forms.TextImageRelation bttnCancel_TextImageRelation {
            get {
                object obj = ResourceManager.GetObject("bttnCancel.TextImageRelation", resourceCulture);
                return ((System.Windows.Forms.TextImageRelation)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Font.
        /// </summary>
        internal static System.Drawing.Font bttnContainerClose_Font {
            get {
                object obj = ResourceManager.GetObject("bttnContainerClose.Font", resourceCulture);
                return ((System.Drawing.Font)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.ImeMode.
        /// </summary>
        internal static System.Windows.Forms.ImeMode bttnContainerClose_ImeMode {
            get {
                object obj = ResourceManager.GetObject("bttnContainerClose.ImeMode", resourceCulture);
                return ((System.Windows.Forms.ImeMode)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point bttnContainerClose_Location {
            get {
                object obj = ResourceManager.GetObject("bttnContainerClose.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size bttnContainerClose_Size {
            get {
                object obj = ResourceManager.GetObject("bttnContainerClose.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int bttnContainerClose_TabIndex {
            get {
                object obj = ResourceManager.GetObject("bttnContainerClose.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.String.
        /// </summary>
        internal static string bttnContainerClose_Text {
            get {
                return ResourceManager.GetString("bttnContainerClose.Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.TextImageRelation.
        /// </summary>
        internal static System.Windows.Forms.TextImageRelation bttnContainerClose_TextImageRelation {
            get {
                object obj = ResourceManager.GetObject("bttnContainerClose.TextImageRelation", resourceCulture);
                return ((System.Windows.Forms.TextImageRelation)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Object.
        /// </summary>
        internal static DevExpress.Utils.Svg.SvgImage bttnOperatorRight_ImageOptions_SvgImage {
            get {
                object obj = ResourceManager.GetObject("bttnOperatorRight.ImageOptions.SvgImage", resourceCulture);
                return ((DevExpress.Utils.Svg.SvgImage)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.ImeMode.
        /// </summary>
        internal static System.Windows.Forms.ImeMode bttnOperatorRight_ImeMode {
            get {
                object obj = ResourceManager.GetObject("bttnOperatorRight.ImeMode", resourceCulture);
                return ((System.Windows.Forms.ImeMode)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point bttnOperatorRight_Location {
            get {
                object obj = ResourceManager.GetObject("bttnOperatorRight.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size bttnOperatorRight_Size {
            get {
                object obj = ResourceManager.GetObject("bttnOperatorRight.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int bttnOperatorRight_TabIndex {
            get {
                object obj = ResourceManager.GetObject("bttnOperatorRight.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Font.
        /// </summary>
        internal static System.Drawing.Font bttnPrint_Font {
            get {
                object obj = ResourceManager.GetObject("bttnPrint.Font", resourceCulture);
                return ((System.Drawing.Font)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.ImeMode.
        /// </summary>
        internal static System.Windows.Forms.ImeMode bttnPrint_ImeMode {
            get {
                object obj = ResourceManager.GetObject("bttnPrint.ImeMode", resourceCulture);
                return ((System.Windows.Forms.ImeMode)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point bttnPrint_Location {
            get {
                object obj = ResourceManager.GetObject("bttnPrint.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size bttnPrint_Size {
            get {
                object obj = ResourceManager.GetObject("bttnPrint.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int bttnPrint_TabIndex {
            get {
                object obj = ResourceManager.GetObject("bttnPrint.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.String.
        /// </summary>
        internal static string bttnPrint_Text {
            get {
                return ResourceManager.GetString("bttnPrint.Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.TextImageRelation.
        /// </summary>
        internal static System.Windows.Forms.TextImageRelation bttnPrint_TextImageRelation {
            get {
                object obj = ResourceManager.GetObject("bttnPrint.TextImageRelation", resourceCulture);
                return ((System.Windows.Forms.TextImageRelation)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Font.
        /// </summary>
        internal static System.Drawing.Font bttnRepeat_Font {
            get {
                object obj = ResourceManager.GetObject("bttnRepeat.Font", resourceCulture);
                return ((System.Drawing.Font)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.ImeMode.
        /// </summary>
        internal static System.Windows.Forms.ImeMode bttnRepeat_ImeMode {
            get {
                object obj = ResourceManager.GetObject("bttnRepeat.ImeMode", resourceCulture);
                return ((System.Windows.Forms.ImeMode)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point bttnRepeat_Location {
            get {
                object obj = ResourceManager.GetObject("bttnRepeat.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size bttnRepeat_Size {
            get {
                object obj = ResourceManager.GetObject("bttnRepeat.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int bttnRepeat_TabIndex {
            get {
                object obj = ResourceManager.GetObject("bttnRepeat.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.String.
        /// </summary>
        internal static string bttnRepeat_Text {
            get {
                return ResourceManager.GetString("bttnRepeat.Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.TextImageRelation.
        /// </summary>
        internal static System.Windows.Forms.TextImageRelation bttnRepeat_TextImageRelation {
            get {
                object obj = ResourceManager.GetObject("bttnRepeat.TextImageRelation", resourceCulture);
                return ((System.Windows.Forms.TextImageRelation)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Font.
        /// </summary>
        internal static System.Drawing.Font cbOperators_Font {
            get {
                object obj = ResourceManager.GetObject("cbOperators.Font", resourceCulture);
                return ((System.Drawing.Font)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point cbOperators_Location {
            get {
                object obj = ResourceManager.GetObject("cbOperators.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size cbOperators_Size {
            get {
                object obj = ResourceManager.GetObject("cbOperators.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int cbOperators_TabIndex {
            get {
                object obj = ResourceManager.GetObject("cbOperators.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Font.
        /// </summary>
        internal static System.Drawing.Font cbProducts_Font {
            get {
                object obj = ResourceManager.GetObject("cbProducts.Font", resourceCulture);
                return ((System.Drawing.Font)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point cbProducts_Location {
            get {
                object obj = ResourceManager.GetObject("cbProducts.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size cbProducts_Size {
            get {
                object obj = ResourceManager.GetObject("cbProducts.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int cbProducts_TabIndex {
            get {
                object obj = ResourceManager.GetObject("cbProducts.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Boolean.
        /// </summary>
        internal static bool checkEdit1_EditValue {
            get {
                object obj = ResourceManager.GetObject("checkEdit1.EditValue", resourceCulture);
                return ((bool)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point checkEdit1_Location {
            get {
                object obj = ResourceManager.GetObject("checkEdit1.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.String.
        /// </summary>
        internal static string checkEdit1_Properties_Caption {
            get {
                return ResourceManager.GetString("checkEdit1.Properties.Caption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size checkEdit1_Size {
            get {
                object obj = ResourceManager.GetObject("checkEdit1.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int checkEdit1_TabIndex {
            get {
                object obj = ResourceManager.GetObject("checkEdit1.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Font.
        /// </summary>
        internal static System.Drawing.Font groupBox1_Font {
            get {
                object obj = ResourceManager.GetObject("groupBox1.Font", resourceCulture);
                return ((System.Drawing.Font)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point groupBox1_Location {
            get {
                object obj = ResourceManager.GetObject("groupBox1.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size groupBox1_Size {
            get {
                object obj = ResourceManager.GetObject("groupBox1.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int groupBox1_TabIndex {
            get {
                object obj = ResourceManager.GetObject("groupBox1.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Font.
        /// </summary>
        internal static System.Drawing.Font groupBox2_Font {
            get {
                object obj = ResourceManager.GetObject("groupBox2.Font", resourceCulture);
                return ((System.Drawing.Font)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point groupBox2_Location {
            get {
                object obj = ResourceManager.GetObject("groupBox2.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size groupBox2_Size {
            get {
                object obj = ResourceManager.GetObject("groupBox2.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int groupBox2_TabIndex {
            get {
                object obj = ResourceManager.GetObject("groupBox2.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point groupBox3_Location {
            get {
                object obj = ResourceManager.GetObject("groupBox3.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size groupBox3_Size {
            get {
                object obj = ResourceManager.GetObject("groupBox3.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int groupBox3_TabIndex {
            get {
                object obj = ResourceManager.GetObject("groupBox3.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point groupBox4_Location {
            get {
                object obj = ResourceManager.GetObject("groupBox4.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size groupBox4_Size {
            get {
                object obj = ResourceManager.GetObject("groupBox4.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int groupBox4_TabIndex {
            get {
                object obj = ResourceManager.GetObject("groupBox4.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point imageSlider1_Location {
            get {
                object obj = ResourceManager.GetObject("imageSlider1.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size imageSlider1_Size {
            get {
                object obj = ResourceManager.GetObject("imageSlider1.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int imageSlider1_TabIndex {
            get {
                object obj = ResourceManager.GetObject("imageSlider1.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.String.
        /// </summary>
        internal static string imageSlider1_Text {
            get {
                return ResourceManager.GetString("imageSlider1.Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Boolean.
        /// </summary>
        internal static bool label1_AutoSize {
            get {
                object obj = ResourceManager.GetObject("label1.AutoSize", resourceCulture);
                return ((bool)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Font.
        /// </summary>
        internal static System.Drawing.Font label1_Font {
            get {
                object obj = ResourceManager.GetObject("label1.Font", resourceCulture);
                return ((System.Drawing.Font)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.ImeMode.
        /// </summary>
        internal static System.Windows.Forms.ImeMode label1_ImeMode {
            get {
                object obj = ResourceManager.GetObject("label1.ImeMode", resourceCulture);
                return ((System.Windows.Forms.ImeMode)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point label1_Location {
            get {
                object obj = ResourceManager.GetObject("label1.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size label1_Size {
            get {
                object obj = ResourceManager.GetObject("label1.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int label1_TabIndex {
            get {
                object obj = ResourceManager.GetObject("label1.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.String.
        /// </summary>
        internal static string label1_Text {
            get {
                return ResourceManager.GetString("label1.Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Boolean.
        /// </summary>
        internal static bool label2_AutoSize {
            get {
                object obj = ResourceManager.GetObject("label2.AutoSize", resourceCulture);
                return ((bool)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.ImeMode.
        /// </summary>
        internal static System.Windows.Forms.ImeMode label2_ImeMode {
            get {
                object obj = ResourceManager.GetObject("label2.ImeMode", resourceCulture);
                return ((System.Windows.Forms.ImeMode)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point label2_Location {
            get {
                object obj = ResourceManager.GetObject("label2.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size label2_Size {
            get {
                object obj = ResourceManager.GetObject("label2.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int label2_TabIndex {
            get {
                object obj = ResourceManager.GetObject("label2.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.String.
        /// </summary>
        internal static string label2_Text {
            get {
                return ResourceManager.GetString("label2.Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Boolean.
        /// </summary>
        internal static bool label3_AutoSize {
            get {
                object obj = ResourceManager.GetObject("label3.AutoSize", resourceCulture);
                return ((bool)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.ImeMode.
        /// </summary>
        internal static System.Windows.Forms.ImeMode label3_ImeMode {
            get {
                object obj = ResourceManager.GetObject("label3.ImeMode", resourceCulture);
                return ((System.Windows.Forms.ImeMode)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point label3_Location {
            get {
                object obj = ResourceManager.GetObject("label3.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size label3_Size {
            get {
                object obj = ResourceManager.GetObject("label3.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int label3_TabIndex {
            get {
                object obj = ResourceManager.GetObject("label3.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.String.
        /// </summary>
        internal static string label3_Text {
            get {
                return ResourceManager.GetString("label3.Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Boolean.
        /// </summary>
        internal static bool label4_AutoSize {
            get {
                object obj = ResourceManager.GetObject("label4.AutoSize", resourceCulture);
                return ((bool)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.ImeMode.
        /// </summary>
        internal static System.Windows.Forms.ImeMode label4_ImeMode {
            get {
                object obj = ResourceManager.GetObject("label4.ImeMode", resourceCulture);
                return ((System.Windows.Forms.ImeMode)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point label4_Location {
            get {
                object obj = ResourceManager.GetObject("label4.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size label4_Size {
            get {
                object obj = ResourceManager.GetObject("label4.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int label4_TabIndex {
            get {
                object obj = ResourceManager.GetObject("label4.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.String.
        /// </summary>
        internal static string label4_Text {
            get {
                return ResourceManager.GetString("label4.Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Boolean.
        /// </summary>
        internal static bool label5_AutoSize {
            get {
                object obj = ResourceManager.GetObject("label5.AutoSize", resourceCulture);
                return ((bool)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.ImeMode.
        /// </summary>
        internal static System.Windows.Forms.ImeMode label5_ImeMode {
            get {
                object obj = ResourceManager.GetObject("label5.ImeMode", resourceCulture);
                return ((System.Windows.Forms.ImeMode)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point label5_Location {
            get {
                object obj = ResourceManager.GetObject("label5.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size label5_Size {
            get {
                object obj = ResourceManager.GetObject("label5.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int label5_TabIndex {
            get {
                object obj = ResourceManager.GetObject("label5.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.String.
        /// </summary>
        internal static string label5_Text {
            get {
                return ResourceManager.GetString("label5.Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Boolean.
        /// </summary>
        internal static bool lblDemo_AutoSize {
            get {
                object obj = ResourceManager.GetObject("lblDemo.AutoSize", resourceCulture);
                return ((bool)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Font.
        /// </summary>
        internal static System.Drawing.Font lblDemo_Font {
            get {
                object obj = ResourceManager.GetObject("lblDemo.Font", resourceCulture);
                return ((System.Drawing.Font)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.ImeMode.
        /// </summary>
        internal static System.Windows.Forms.ImeMode lblDemo_ImeMode {
            get {
                object obj = ResourceManager.GetObject("lblDemo.ImeMode", resourceCulture);
                return ((System.Windows.Forms.ImeMode)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point lblDemo_Location {
            get {
                object obj = ResourceManager.GetObject("lblDemo.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size lblDemo_Size {
            get {
                object obj = ResourceManager.GetObject("lblDemo.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int lblDemo_TabIndex {
            get {
                object obj = ResourceManager.GetObject("lblDemo.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.String.
        /// </summary>
        internal static string lblDemo_Text {
            get {
                return ResourceManager.GetString("lblDemo.Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Font.
        /// </summary>
        internal static System.Drawing.Font lblWeight_Appearance_Font {
            get {
                object obj = ResourceManager.GetObject("lblWeight.Appearance.Font", resourceCulture);
                return ((System.Drawing.Font)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point lblWeight_Location {
            get {
                object obj = ResourceManager.GetObject("lblWeight.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size lblWeight_Size {
            get {
                object obj = ResourceManager.GetObject("lblWeight.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int lblWeight_TabIndex {
            get {
                object obj = ResourceManager.GetObject("lblWeight.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.String.
        /// </summary>
        internal static string lblWeight_Text {
            get {
                return ResourceManager.GetString("lblWeight.Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Boolean.
        /// </summary>
        internal static bool panel1_AutoScroll {
            get {
                object obj = ResourceManager.GetObject("panel1.AutoScroll", resourceCulture);
                return ((bool)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.DockStyle.
        /// </summary>
        internal static System.Windows.Forms.DockStyle panel1_Dock {
            get {
                object obj = ResourceManager.GetObject("panel1.Dock", resourceCulture);
                return ((System.Windows.Forms.DockStyle)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point panel1_Location {
            get {
                object obj = ResourceManager.GetObject("panel1.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size panel1_Size {
            get {
                object obj = ResourceManager.GetObject("panel1.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int panel1_TabIndex {
            get {
                object obj = ResourceManager.GetObject("panel1.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Object.
        /// </summary>
        internal static DevExpress.Utils.Svg.SvgImage sbttnWorkTimeSettings_ImageOptions_SvgImage {
            get {
                object obj = ResourceManager.GetObject("sbttnWorkTimeSettings.ImageOptions.SvgImage", resourceCulture);
                return ((DevExpress.Utils.Svg.SvgImage)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point sbttnWorkTimeSettings_Location {
            get {
                object obj = ResourceManager.GetObject("sbttnWorkTimeSettings.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.Padding.
        /// </summary>
        internal static System.Windows.Forms.Padding sbttnWorkTimeSettings_Margin {
            get {
                object obj = ResourceManager.GetObject("sbttnWorkTimeSettings.Margin", resourceCulture);
                return ((System.Windows.Forms.Padding)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size sbttnWorkTimeSettings_Size {
            get {
                object obj = ResourceManager.GetObject("sbttnWorkTimeSettings.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int sbttnWorkTimeSettings_TabIndex {
            get {
                object obj = ResourceManager.GetObject("sbttnWorkTimeSettings.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.String.
        /// </summary>
        internal static string sbttnWorkTimeSettings_ToolTip {
            get {
                return ResourceManager.GetString("sbttnWorkTimeSettings.ToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Object.
        /// </summary>
        internal static DevExpress.Utils.Svg.SvgImage simpleButton1_ImageOptions_SvgImage {
            get {
                object obj = ResourceManager.GetObject("simpleButton1.ImageOptions.SvgImage", resourceCulture);
                return ((DevExpress.Utils.Svg.SvgImage)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.ImeMode.
        /// </summary>
        internal static System.Windows.Forms.ImeMode simpleButton1_ImeMode {
            get {
                object obj = ResourceManager.GetObject("simpleButton1.ImeMode", resourceCulture);
                return ((System.Windows.Forms.ImeMode)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point simpleButton1_Location {
            get {
                object obj = ResourceManager.GetObject("simpleButton1.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size simpleButton1_Size {
            get {
                object obj = ResourceManager.GetObject("simpleButton1.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int simpleButton1_TabIndex {
            get {
                object obj = ResourceManager.GetObject("simpleButton1.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Object.
        /// </summary>
        internal static DevExpress.Utils.Svg.SvgImage simpleButton2_ImageOptions_SvgImage {
            get {
                object obj = ResourceManager.GetObject("simpleButton2.ImageOptions.SvgImage", resourceCulture);
                return ((DevExpress.Utils.Svg.SvgImage)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.ImeMode.
        /// </summary>
        internal static System.Windows.Forms.ImeMode simpleButton2_ImeMode {
            get {
                object obj = ResourceManager.GetObject("simpleButton2.ImeMode", resourceCulture);
                return ((System.Windows.Forms.ImeMode)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point simpleButton2_Location {
            get {
                object obj = ResourceManager.GetObject("simpleButton2.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size simpleButton2_Size {
            get {
                object obj = ResourceManager.GetObject("simpleButton2.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int simpleButton2_TabIndex {
            get {
                object obj = ResourceManager.GetObject("simpleButton2.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Object.
        /// </summary>
        internal static DevExpress.Utils.Svg.SvgImage simpleButton3_ImageOptions_SvgImage {
            get {
                object obj = ResourceManager.GetObject("simpleButton3.ImageOptions.SvgImage", resourceCulture);
                return ((DevExpress.Utils.Svg.SvgImage)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.ImeMode.
        /// </summary>
        internal static System.Windows.Forms.ImeMode simpleButton3_ImeMode {
            get {
                object obj = ResourceManager.GetObject("simpleButton3.ImeMode", resourceCulture);
                return ((System.Windows.Forms.ImeMode)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point simpleButton3_Location {
            get {
                object obj = ResourceManager.GetObject("simpleButton3.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size simpleButton3_Size {
            get {
                object obj = ResourceManager.GetObject("simpleButton3.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int simpleButton3_TabIndex {
            get {
                object obj = ResourceManager.GetObject("simpleButton3.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Boolean.
        /// </summary>
        internal static bool tbBoxWeight_Enabled {
            get {
                object obj = ResourceManager.GetObject("tbBoxWeight.Enabled", resourceCulture);
                return ((bool)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Font.
        /// </summary>
        internal static System.Drawing.Font tbBoxWeight_Font {
            get {
                object obj = ResourceManager.GetObject("tbBoxWeight.Font", resourceCulture);
                return ((System.Drawing.Font)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point tbBoxWeight_Location {
            get {
                object obj = ResourceManager.GetObject("tbBoxWeight.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size tbBoxWeight_Size {
            get {
                object obj = ResourceManager.GetObject("tbBoxWeight.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int tbBoxWeight_TabIndex {
            get {
                object obj = ResourceManager.GetObject("tbBoxWeight.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.String.
        /// </summary>
        internal static string tbBoxWeight_Text {
            get {
                return ResourceManager.GetString("tbBoxWeight.Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.HorizontalAlignment.
        /// </summary>
        internal static System.Windows.Forms.HorizontalAlignment tbBoxWeight_TextAlign {
            get {
                object obj = ResourceManager.GetObject("tbBoxWeight.TextAlign", resourceCulture);
                return ((System.Windows.Forms.HorizontalAlignment)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Boolean.
        /// </summary>
        internal static bool tbPortionCount_Enabled {
            get {
                object obj = ResourceManager.GetObject("tbPortionCount.Enabled", resourceCulture);
                return ((bool)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Font.
        /// </summary>
        internal static System.Drawing.Font tbPortionCount_Font {
            get {
                object obj = ResourceManager.GetObject("tbPortionCount.Font", resourceCulture);
                return ((System.Drawing.Font)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point tbPortionCount_Location {
            get {
                object obj = ResourceManager.GetObject("tbPortionCount.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size tbPortionCount_Size {
            get {
                object obj = ResourceManager.GetObject("tbPortionCount.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int tbPortionCount_TabIndex {
            get {
                object obj = ResourceManager.GetObject("tbPortionCount.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.String.
        /// </summary>
        internal static string tbPortionCount_Text {
            get {
                return ResourceManager.GetString("tbPortionCount.Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.HorizontalAlignment.
        /// </summary>
        internal static System.Windows.Forms.HorizontalAlignment tbPortionCount_TextAlign {
            get {
                object obj = ResourceManager.GetObject("tbPortionCount.TextAlign", resourceCulture);
                return ((System.Windows.Forms.HorizontalAlignment)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Boolean.
        /// </summary>
        internal static bool tbProjectName_Enabled {
            get {
                object obj = ResourceManager.GetObject("tbProjectName.Enabled", resourceCulture);
                return ((bool)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Font.
        /// </summary>
        internal static System.Drawing.Font tbProjectName_Font {
            get {
                object obj = ResourceManager.GetObject("tbProjectName.Font", resourceCulture);
                return ((System.Drawing.Font)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Point.
        /// </summary>
        internal static System.Drawing.Point tbProjectName_Location {
            get {
                object obj = ResourceManager.GetObject("tbProjectName.Location", resourceCulture);
                return ((System.Drawing.Point)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Drawing.Size.
        /// </summary>
        internal static System.Drawing.Size tbProjectName_Size {
            get {
                object obj = ResourceManager.GetObject("tbProjectName.Size", resourceCulture);
                return ((System.Drawing.Size)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Int32.
        /// </summary>
        internal static int tbProjectName_TabIndex {
            get {
                object obj = ResourceManager.GetObject("tbProjectName.TabIndex", resourceCulture);
                return ((int)(obj));
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.String.
        /// </summary>
        internal static string tbProjectName_Text {
            get {
                return ResourceManager.GetString("tbProjectName.Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованный ресурс типа System.Windows.Forms.HorizontalAlignment.
        /// </summary>
        internal static System.Windows.Forms.HorizontalAlignment tbProjectName_TextAlign {
            get {
                object obj = ResourceManager.GetObject("tbProjectName.TextAlign", resourceCulture);
                return ((System.Windows.Forms.HorizontalAlignment)(obj));
            }
        }
    }
}
