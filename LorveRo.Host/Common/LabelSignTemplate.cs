/*
 * Static Vietnamese label strings for a signature's visible text, in three groups: full lines that
 * pair a caption with placeholder text, the placeholder text alone, and the caption prefixes
 * alone.
 */
namespace LorveRo.Host.Common
{
    public class LabelSignTemplate
    {
        /// <summary>
        /// Label thể hiện trên Giao diện chữ ký
        /// </summary>
        public static string lblTCNhan = "Cơ quan: Tên tổ chức";

        /// <summary>
        /// Organization and unit placeholders, given without the caption the first line carries.
        /// </summary>
        public static string lblTCNhan_CoQuan = "Tên cơ quan";
        public static string lblTCNhan_DonVi = "Tên đơn vị";
        public static string lblNhan_NguoiKy = "Người ký: Tên chứng thư số ký";
        public static string lblNhan_Email = "Email: Địa chỉ email";
        public static string lblNhan_CoQuan = "Cơ quan: Tên đơn vị, tên cơ quan";
        public static string lblNhan_ChucVu = "Chức vụ: Chức vụ của người ký";
        public static string lblNhan_ThoiGianKy = "Thời gian ký: ";

        /// <summary>
        /// Placeholder text only, matching the part after the colon in the caption lines above; the
        /// sign-time entry is empty, as its line has no placeholder.
        /// </summary>
        public static string lblTC = "Tên tổ chức";
        public static string lbl_NguoiKy = "Tên chứng thư số ký";
        public static string lbl_Email = "Địa chỉ email";
        public static string lbl_CoQuan = "Tên đơn vị, tên cơ quan";
        public static string lbl_ChucVu = "Chức vụ của người ký";
        public static string lbl_ThoiGianKy = "";

        /// <summary>
        /// Caption prefixes, each ending in colon and space; appending a value such as a signer
        /// name gives a line shaped like the first group's; the first and fourth prefixes hold the
        /// same text.
        /// </summary>
        public static string lblTCNhan_Sign = "Cơ quan: ";
        public static string lblNhan_NguoiKy_Sign = "Người ký: ";
        public static string lblNhan_Email_Sign = "Email: ";
        public static string lblNhan_CoQuan_Sign = "Cơ quan: ";
        public static string lblNhan_ChucVu_Sign = "Chức vụ: ";
        public static string lblNhan_ThoiGianKy_Sign = "Thời gian ký: ";
    }
}
