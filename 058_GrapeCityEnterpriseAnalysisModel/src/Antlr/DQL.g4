/*
 * DQL, the query language of the analysis model: FROM entity SELECT items [JOIN …] [WHERE …]
 * [GROUP BY …] [HAVING …] [ORDER BY …]. DQLParser, DQLLexer, listener and visitor are generated
 * from this file at build time; the rules are those of the parser generated before.
 */
grammar DQL;

dql
 : statement* EOF
 ;

statement
 : select_statement
 | dataset_define_statement
 ;

select_statement
 : query_specification orderByOptional? ';'?
 ;

dataset_define_statement
 : K_DATASET common_table_expression ';'?
 ;

common_table_expression
 : dataset_name ( '(' column_name_list ')' )? K_AS '(' select_statement ')'
 ;

query_specification
 : K_FROM table_name K_SELECT K_DISTINCT? limit_clause? select_list
   ( K_JOIN join_expression ( ',' join_expression )* )?
   ( K_WHERE expression )?
   ( K_GROUP K_BY expression ( ',' expression )* )?
   ( K_HAVING expression )?
 ;

limit_clause
 : K_LIMIT NUMERIC_LITERAL
 ;

select_list
 : select_list_elem ( ',' select_list_elem )*
 ;

select_list_elem
 : expression as_column_alias?
 ;

as_column_alias
 : K_AS? column_name
 ;

column_name_list
 : column_name ( ',' column_name )*
 ;

join_expression
 : join_entity_name '->' join_entity_name join_type
 ;

join_entity_name
 : table_name
 | attribute
 ;

join_type
 : K_INNER
 | K_OUTER
 | K_LEFT
 | K_RIGHT
 | K_CROSS
 ;

column_name
 : IDENTIFIER
 ;

table_name
 : IDENTIFIER
 | SQUARE_BRACKET_ATTRIBUTER
 ;

dataset_name
 : IDENTIFIER
 ;

expression
 : operand
 | function
 | expression '^' expression
 | expression ( '*' | '/' | '%' ) expression
 | expression ( '+' | '-' ) expression
 | expression ( '=' | '>' | '>=' | '<' | '<=' | '<>' ) expression
 | expression K_AND expression
 | expression K_OR expression
 | K_NOT expression
 | '(' expression ')'
 ;

operand
 : attribute
 | parameter
 | signed_number
 | enum_value
 | const_value
 | '(' operand ')'
 ;

attribute
 : IDENTIFIER
 | SQUARE_BRACKET_ATTRIBUTER
 | FULL_NAME_ATTRIBURE
 ;

parameter
 : PARAMETER_NAME
 ;

signed_number
 : ( '+' | '-' )? NUMERIC_LITERAL
 ;

enum_value
 : K_ASC
 | K_DESC
 ;

const_value
 : K_NULL
 | K_FALSE
 | K_TRUE
 | NUMERIC_LITERAL
 | STRING_LITERAL
 | IDENTIFIER
 ;

function
 : function_name '(' ( expression ( ',' expression )* )? ')'
   ( K_OVER '(' partitionbyOptional? orderByOptional? frameclauseOptional? ')' )?
 ;

function_name
 : IDENTIFIER
 ;

partitionbyOptional
 : K_PARTITION K_BY expression ( ',' expression )*
 ;

orderByOptional
 : K_ORDER K_BY orderbyExpression ( ',' orderbyExpression )*
 ;

orderbyExpression
 : expression ascdescOption?
 ;

ascdescOption
 : K_ASC
 | K_DESC
 ;

frameclauseOptional
 : ( K_ROWS | K_RANGE ) ( frame_start | K_BETWEEN frame_start K_AND frame_end )
 ;

frame_start
 : signed_number K_PRECEDING
 | K_UNBOUNDED K_PRECEDING
 | K_CURRENT K_ROW
 ;

frame_end
 : K_CURRENT K_ROW
 | K_UNBOUNDED K_FOLLOWING
 | signed_number K_FOLLOWING
 ;

K_AND : A N D ;
K_AS : A S ;
K_ASC : A S C ;
K_DESC : D E S C ;
K_DATASET : D A T A S E T ;
K_BY : B Y ;
K_DISTINCT : D I S T I N C T ;
K_FROM : F R O M ;
K_GROUP : G R O U P ;
K_HAVING : H A V I N G ;
K_LEFT : L E F T ;
K_INNER : I N N E R ;
K_RIGHT : R I G H T ;
K_OR : O R ;
K_ORDER : O R D E R ;
K_OUTER : O U T E R ;
K_ROW : R O W ;
K_ROWS : R O W S ;
K_SELECT : S E L E C T ;
K_WHERE : W H E R E ;
K_OVER : O V E R ;
K_LIMIT : L I M I T ;
K_PARTITION : P A R T I T I O N ;
K_PRECEDING : P R E C E D I N G ;
K_UNBOUNDED : U N B O U N D E D ;
K_CURRENT : C U R R E N T ;
K_FOLLOWING : F O L L O W I N G ;
K_NULL : N U L L ;
K_FALSE : F A L S E ;
K_TRUE : T R U E ;
K_NOT : N O T ;
K_BETWEEN : B E T W E E N ;
K_CROSS : C R O S S ;
K_RANGE : R A N G E ;
K_JOIN : J O I N ;

NUMERIC_LITERAL
 : DIGIT+ ( '.' DIGIT* )? ( E [-+]? DIGIT+ )?
 | '.' DIGIT+ ( E [-+]? DIGIT+ )?
 ;

STRING_LITERAL
 : SINGLE_QUOTATION_MARKS_STRING
 | DOUBLE_QUOTATION_MARKS_STRING
 ;

SINGLE_QUOTATION_MARKS_STRING : '\'' ( ~'\'' | '\'\'' )* '\'' ;

DOUBLE_QUOTATION_MARKS_STRING : '"' ( ~'"' | '""' )* '"' ;

IDENTIFIER : [a-zA-Z_$] [a-zA-Z_$0-9]* ;

PARAMETER_NAME : '@' [a-zA-Z_$0-9]+ ;

SQUARE_BRACKET_ATTRIBUTER : '[' ~[\]\r\n]+ ']' ;

FULL_NAME_ATTRIBURE : SQUARE_BRACKET_ATTRIBUTER ( '.' SQUARE_BRACKET_ATTRIBUTER )+ ;

SINGLE_LINE_COMMENT : '--' ~[\r\n]* -> channel(HIDDEN) ;

MULTILINE_COMMENT : '/*' .*? ( '*/' | EOF ) -> channel(HIDDEN) ;

SPACES : [ \u000B\t\r\n] -> channel(HIDDEN) ;

UNEXPECTED_CHAR : . ;

fragment DIGIT : [0-9] ;

fragment A : [aA] ;
fragment B : [bB] ;
fragment C : [cC] ;
fragment D : [dD] ;
fragment E : [eE] ;
fragment F : [fF] ;
fragment G : [gG] ;
fragment H : [hH] ;
fragment I : [iI] ;
fragment J : [jJ] ;
fragment L : [lL] ;
fragment M : [mM] ;
fragment N : [nN] ;
fragment O : [oO] ;
fragment P : [pP] ;
fragment R : [rR] ;
fragment S : [sS] ;
fragment T : [tT] ;
fragment U : [uU] ;
fragment V : [vV] ;
fragment W : [wW] ;
fragment Y : [yY] ;
