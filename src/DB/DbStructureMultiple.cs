namespace SyveZo.DB
{
    /// <summary>
    /// 테이블 및 관계 정보를 갖계 되는 베이스(싱글, 멀티는 여기서 파생됨)   [읽기전용 전용처리. 아래 싱글 또는 멀티 클래스에서 배열로 가지게 된다]
    /// </summary>
    public class TableInfoBase
    {
        readonly private string _tableName;
        private readonly string _tableDesc;

        public TableInfoBase(string tableName, string tableDesc)
        {
            _tableName = tableName; _tableDesc = tableDesc;
        }

        /// <summary>
        /// 테이블 이름
        /// </summary>
        public string TableName { get { return _tableName; } }

        /// <summary>
        /// 테이블에 대한 설명
        /// </summary>
        public string TableDesc { get { return _tableDesc; } }
    }


    /// <summary>
    /// PKEY(PrimaryKey, 기본키)가 여러개로 구성된 테이블에서 쓸 수 있는 클래스입니다.
    /// </summary>
    public class TableInfoMultiplePKeyStyle : TableInfoBase
    {
        readonly private FieldInfoBase[] _pkeyFields;


        public TableInfoMultiplePKeyStyle(string tableName, string tableDesc, FieldInfoBase[] pkeyFields) : base(tableName, tableDesc)
        {
            _pkeyFields = pkeyFields;
        }

        /// <summary>
        /// 여러개의 필드로 구성된 PKEY 배열정보
        /// </summary>
        public FieldInfoBase[] PKeyFields { get { return _pkeyFields; } }
    }


    /// <summary>
    /// PKEY(PrimaryKey, 기본키)가 한필드로 구성된 테이블에서 쓸 수 있는 클래스입니다.
    /// </summary>
    public class TableInfoSinglePKeyStyle : TableInfoBase
    {
        readonly private FieldInfoBase _pkeyField;


        public TableInfoSinglePKeyStyle(string tableName, string tableDesc, FieldInfoBase pkeyField)
            : base(tableName, tableDesc)
        {
            _pkeyField = pkeyField;
        }

        /// <summary>
        /// 한개의 필드로 구성된 PKEY.
        /// </summary>
        public FieldInfoBase PKeyField { get { return _pkeyField; } }
    }
}
