/*
 * DAX query and expression grammar. The rules are the ones DaxStatementVisitor and
 * DaxExpressionVisitor walk; DAXParser and DAXLexer are generated from this file at build time.
 */
grammar DAX;

daxquery
 : evaluate_expression EOF
 ;

evaluate_expression
 : define_statements? K_EVALUATE expression orderByOptional? startAtOptional?
 ;

define_statements
 : K_DEFINE define_statement+
 ;

define_statement
 : var_define_statement
 ;

var_define_statement
 : K_VAR variable_name '=' expression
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

startAtOptional
 : K_START K_AT expression
 ;

expression
 : return_expression
 | operation_expression
 | comparison_expression
 | conditional_expression
 | '(' expression ')'
 ;

return_expression
 : var_define_statement+ K_RETURN expression
 ;

conditional_expression
 : K_TRUE
 | K_FALSE
 | function
 | comparison_expression
 | comparison_boolean_expression
 | '!' conditional_expression
 | '(' conditional_expression ')'
 | conditional_expression '&&' conditional_expression
 | conditional_expression '||' conditional_expression
 ;

comparison_expression
 : function
 | '(' comparison_expression ')'
 | operation_expression ( '=' | '==' | '<>' | '>' | '>=' | '<' | '<=' ) operation_expression
 ;

comparison_boolean_expression
 : comparison_boolean_expression_element ( '=' | '<>' ) comparison_boolean_expression_element
 ;

comparison_boolean_expression_element
 : boolean_value
 | comparison_expression
 ;

boolean_value
 : K_TRUE
 | K_FALSE
 ;

operation_expression
 : operand
 | function
 | '(' operation_expression ')'
 | operation_expression '^' operation_expression
 | operation_expression ( '*' | '/' ) operation_expression
 | operation_expression ( '+' | '-' ) operation_expression
 | operation_expression '&' operation_expression
 ;

function
 : function_name '(' ( expression ( ',' expression )* )? ')'
 | window_expression
 ;

operand
 : attribute
 | table
 | variable_name
 | const_value
 | enum_value
 | '(' operand ')'
 ;

window_expression
 : function_name '(' ( expression ( ',' expression )* )? ')' K_OVER '(' over_partitionby_clause? over_orderby_clause? over_frame_clause? ')'
 ;

over_partitionby_clause
 : K_PARTITION K_BY expression ( ',' expression )*
 ;

over_orderby_clause
 : K_ORDER K_BY over_orderby_expression ( ',' over_orderby_expression )*
 ;

over_orderby_expression
 : expression enum_value?
 ;

over_frame_clause
 : over_frame_type K_BETWEEN over_frame_expression K_AND over_frame_expression
 ;

over_frame_type
 : K_ROWS
 | K_RANGE
 ;

over_frame_expression
 : ( K_UNBOUNDED | K_CURRENT | NUMERIC_LITERAL ) ( K_PRECEDING | K_FOLLOWING | K_ROW )
 ;

table
 : table_name
 ;

attribute
 : ( '+' | '-' | '!' )? attribute_full_name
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
 | K_TRUE
 | K_FALSE
 | STRING_LITERAL
 | signed_number
 ;

variable_name
 : IDENTIFIER
 ;

function_name
 : IDENTIFIER
 | K_AND
 | K_ROW
 ;

attribute_full_name
 : table_name? column_name
 ;

table_name
 : TABLE_NAME
 | IDENTIFIER
 ;

column_name
 : COLUMN_NAME
 ;

K_AND : A N D ;
K_ASC : A S C ;
K_AT : A T ;
K_BETWEEN : B E T W E E N ;
K_BY : B Y ;
K_CURRENT : C U R R E N T ;
K_DEFINE : D E F I N E ;
K_DESC : D E S C ;
K_EVALUATE : E V A L U A T E ;
K_FALSE : F A L S E ( [ \u000B\t\r\n]* '(' [ \u000B\t\r\n]* ')' )? ;
K_FOLLOWING : F O L L O W I N G ;
K_NULL : N U L L ;
K_ORDER : O R D E R ;
K_OVER : O V E R ;
K_PARTITION : P A R T I T I O N ;
K_PRECEDING : P R E C E D I N G ;
K_RANGE : R A N G E ;
K_RETURN : R E T U R N ;
K_ROW : R O W ;
K_ROWS : R O W S ;
K_START : S T A R T ;
K_TRUE : T R U E ( [ \u000B\t\r\n]* '(' [ \u000B\t\r\n]* ')' )? ;
K_UNBOUNDED : U N B O U N D E D ;
K_VAR : V A R ;

NUMERIC_LITERAL
 : DIGIT+ ( '.' DIGIT* )? ( E [-+]? DIGIT+ )?
 | '.' DIGIT+ ( E [-+]? DIGIT+ )?
 ;

STRING_LITERAL : '"' ( ~'"' | '""' )* '"' ;

TABLE_NAME : '\'' ( ~'\'' | '\'\'' )+ '\'' ;

COLUMN_NAME : '[' ( ~']' | ']]' )+ ']' ;

IDENTIFIER : [a-zA-Z_] [a-zA-Z_0-9.]* ;

SINGLE_LINE_COMMENT : ( '--' | '//' ) ~[\r\n]* -> channel(HIDDEN) ;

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
fragment L : [lL] ;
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
