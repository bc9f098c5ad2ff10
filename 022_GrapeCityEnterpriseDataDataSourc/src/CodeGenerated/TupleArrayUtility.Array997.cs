/*
 * Turns a list of per-column getter delegates into one delegate that maps an input row of type Tin
 * to an object array of exactly 997 elements. FromTupleGetter does no work on the row itself. It
 * wraps the local function Obj, which captures the list, and hands Obj back as a Func<Tin,
 * object[]>. Each call of that returned delegate runs getter k on the row and stores the result at
 * position k, for k from 0 to 996. The only state involved is the captured list, and it is read at
 * call time rather than at creation. So the list needs at least 997 usable entries by the time the
 * returned delegate is first invoked, not when FromTupleGetter is called.
 */
using System;
using System.Collections.Generic;

namespace GrapeCity.Enterprise.Data.DataSource.Common.SqlExecutor.CodeGenerated
{
    public static partial class TupleArrayUtility
    {
        /// <summary>
        /// Nothing is validated here. A null f, a short list or a null entry is not reported by
        /// this method; each only fails later, when the returned delegate is invoked. The list is
        /// captured rather than copied, so adding, removing or replacing entries after this call
        /// changes what later invocations produce. Only entries 0 through 996 are ever read. A list
        /// of 1,000 getters therefore yields 997-element arrays, and entries 997 to 999 are never
        /// called. Calling this method twice with the same list gives two separate delegates that
        /// share that one list.
        /// </summary>
        public static Func<Tin, object[]> FromTupleGetter<Tin>(List<Func<Tin, object>> f)
        {
            // Every invocation allocates a fresh array, so callers may keep or change the result
            // without affecting other rows. The initializer evaluates its elements left to right,
            // so getter 0 runs first and getter 996 runs last. Any side effects in the getters
            // happen in that index order. If the list holds only 500 entries, getters 0 to 499
            // still run. Then reading f[500] throws ArgumentOutOfRangeException from the List
            // indexer, and no array is returned. If any getter throws, the getters after it never
            // run for that row. Each result lands at the index of its getter, so element 42 is
            // always f[42](row).
            object[] Obj(Tin row) => new object[]
            {
                f[(0)](row), f[(1)](row), f[(2)](row), f[(3)](row), f[(4)](row), f[(5)](row), f[(6)](row), f[(7)](row), f[(8)](row), f[(9)](row), 
                f[(10)](row), f[(11)](row), f[(12)](row), f[(13)](row), f[(14)](row), f[(15)](row), f[(16)](row), f[(17)](row), f[(18)](row), f[(19)](row), 
                f[(20)](row), f[(21)](row), f[(22)](row), f[(23)](row), f[(24)](row), f[(25)](row), f[(26)](row), f[(27)](row), f[(28)](row), f[(29)](row), 
                f[(30)](row), f[(31)](row), f[(32)](row), f[(33)](row), f[(34)](row), f[(35)](row), f[(36)](row), f[(37)](row), f[(38)](row), f[(39)](row), 
                f[(40)](row), f[(41)](row), f[(42)](row), f[(43)](row), f[(44)](row), f[(45)](row), f[(46)](row), f[(47)](row), f[(48)](row), f[(49)](row), 
                f[(50)](row), f[(51)](row), f[(52)](row), f[(53)](row), f[(54)](row), f[(55)](row), f[(56)](row), f[(57)](row), f[(58)](row), f[(59)](row), 
                f[(60)](row), f[(61)](row), f[(62)](row), f[(63)](row), f[(64)](row), f[(65)](row), f[(66)](row), f[(67)](row), f[(68)](row), f[(69)](row), 
                f[(70)](row), f[(71)](row), f[(72)](row), f[(73)](row), f[(74)](row), f[(75)](row), f[(76)](row), f[(77)](row), f[(78)](row), f[(79)](row), 
                f[(80)](row), f[(81)](row), f[(82)](row), f[(83)](row), f[(84)](row), f[(85)](row), f[(86)](row), f[(87)](row), f[(88)](row), f[(89)](row), 
                f[(90)](row), f[(91)](row), f[(92)](row), f[(93)](row), f[(94)](row), f[(95)](row), f[(96)](row), f[(97)](row), f[(98)](row), f[(99)](row), 
                f[(100)](row), f[(101)](row), f[(102)](row), f[(103)](row), f[(104)](row), f[(105)](row), f[(106)](row), f[(107)](row), f[(108)](row), f[(109)](row), 
                f[(110)](row), f[(111)](row), f[(112)](row), f[(113)](row), f[(114)](row), f[(115)](row), f[(116)](row), f[(117)](row), f[(118)](row), f[(119)](row), 
                f[(120)](row), f[(121)](row), f[(122)](row), f[(123)](row), f[(124)](row), f[(125)](row), f[(126)](row), f[(127)](row), f[(128)](row), f[(129)](row), 
                f[(130)](row), f[(131)](row), f[(132)](row), f[(133)](row), f[(134)](row), f[(135)](row), f[(136)](row), f[(137)](row), f[(138)](row), f[(139)](row), 
                f[(140)](row), f[(141)](row), f[(142)](row), f[(143)](row), f[(144)](row), f[(145)](row), f[(146)](row), f[(147)](row), f[(148)](row), f[(149)](row), 
                f[(150)](row), f[(151)](row), f[(152)](row), f[(153)](row), f[(154)](row), f[(155)](row), f[(156)](row), f[(157)](row), f[(158)](row), f[(159)](row), 
                f[(160)](row), f[(161)](row), f[(162)](row), f[(163)](row), f[(164)](row), f[(165)](row), f[(166)](row), f[(167)](row), f[(168)](row), f[(169)](row), 
                f[(170)](row), f[(171)](row), f[(172)](row), f[(173)](row), f[(174)](row), f[(175)](row), f[(176)](row), f[(177)](row), f[(178)](row), f[(179)](row), 
                f[(180)](row), f[(181)](row), f[(182)](row), f[(183)](row), f[(184)](row), f[(185)](row), f[(186)](row), f[(187)](row), f[(188)](row), f[(189)](row), 
                f[(190)](row), f[(191)](row), f[(192)](row), f[(193)](row), f[(194)](row), f[(195)](row), f[(196)](row), f[(197)](row), f[(198)](row), f[(199)](row), 
                f[(200)](row), f[(201)](row), f[(202)](row), f[(203)](row), f[(204)](row), f[(205)](row), f[(206)](row), f[(207)](row), f[(208)](row), f[(209)](row), 
                f[(210)](row), f[(211)](row), f[(212)](row), f[(213)](row), f[(214)](row), f[(215)](row), f[(216)](row), f[(217)](row), f[(218)](row), f[(219)](row), 
                f[(220)](row), f[(221)](row), f[(222)](row), f[(223)](row), f[(224)](row), f[(225)](row), f[(226)](row), f[(227)](row), f[(228)](row), f[(229)](row), 
                f[(230)](row), f[(231)](row), f[(232)](row), f[(233)](row), f[(234)](row), f[(235)](row), f[(236)](row), f[(237)](row), f[(238)](row), f[(239)](row), 
                f[(240)](row), f[(241)](row), f[(242)](row), f[(243)](row), f[(244)](row), f[(245)](row), f[(246)](row), f[(247)](row), f[(248)](row), f[(249)](row), 
                f[(250)](row), f[(251)](row), f[(252)](row), f[(253)](row), f[(254)](row), f[(255)](row), f[(256)](row), f[(257)](row), f[(258)](row), f[(259)](row), 
                f[(260)](row), f[(261)](row), f[(262)](row), f[(263)](row), f[(264)](row), f[(265)](row), f[(266)](row), f[(267)](row), f[(268)](row), f[(269)](row), 
                f[(270)](row), f[(271)](row), f[(272)](row), f[(273)](row), f[(274)](row), f[(275)](row), f[(276)](row), f[(277)](row), f[(278)](row), f[(279)](row), 
                f[(280)](row), f[(281)](row), f[(282)](row), f[(283)](row), f[(284)](row), f[(285)](row), f[(286)](row), f[(287)](row), f[(288)](row), f[(289)](row), 
                f[(290)](row), f[(291)](row), f[(292)](row), f[(293)](row), f[(294)](row), f[(295)](row), f[(296)](row), f[(297)](row), f[(298)](row), f[(299)](row), 
                f[(300)](row), f[(301)](row), f[(302)](row), f[(303)](row), f[(304)](row), f[(305)](row), f[(306)](row), f[(307)](row), f[(308)](row), f[(309)](row), 
                f[(310)](row), f[(311)](row), f[(312)](row), f[(313)](row), f[(314)](row), f[(315)](row), f[(316)](row), f[(317)](row), f[(318)](row), f[(319)](row), 
                f[(320)](row), f[(321)](row), f[(322)](row), f[(323)](row), f[(324)](row), f[(325)](row), f[(326)](row), f[(327)](row), f[(328)](row), f[(329)](row), 
                f[(330)](row), f[(331)](row), f[(332)](row), f[(333)](row), f[(334)](row), f[(335)](row), f[(336)](row), f[(337)](row), f[(338)](row), f[(339)](row), 
                f[(340)](row), f[(341)](row), f[(342)](row), f[(343)](row), f[(344)](row), f[(345)](row), f[(346)](row), f[(347)](row), f[(348)](row), f[(349)](row), 
                f[(350)](row), f[(351)](row), f[(352)](row), f[(353)](row), f[(354)](row), f[(355)](row), f[(356)](row), f[(357)](row), f[(358)](row), f[(359)](row), 
                f[(360)](row), f[(361)](row), f[(362)](row), f[(363)](row), f[(364)](row), f[(365)](row), f[(366)](row), f[(367)](row), f[(368)](row), f[(369)](row), 
                f[(370)](row), f[(371)](row), f[(372)](row), f[(373)](row), f[(374)](row), f[(375)](row), f[(376)](row), f[(377)](row), f[(378)](row), f[(379)](row), 
                f[(380)](row), f[(381)](row), f[(382)](row), f[(383)](row), f[(384)](row), f[(385)](row), f[(386)](row), f[(387)](row), f[(388)](row), f[(389)](row), 
                f[(390)](row), f[(391)](row), f[(392)](row), f[(393)](row), f[(394)](row), f[(395)](row), f[(396)](row), f[(397)](row), f[(398)](row), f[(399)](row), 
                f[(400)](row), f[(401)](row), f[(402)](row), f[(403)](row), f[(404)](row), f[(405)](row), f[(406)](row), f[(407)](row), f[(408)](row), f[(409)](row), 
                f[(410)](row), f[(411)](row), f[(412)](row), f[(413)](row), f[(414)](row), f[(415)](row), f[(416)](row), f[(417)](row), f[(418)](row), f[(419)](row), 
                f[(420)](row), f[(421)](row), f[(422)](row), f[(423)](row), f[(424)](row), f[(425)](row), f[(426)](row), f[(427)](row), f[(428)](row), f[(429)](row), 
                f[(430)](row), f[(431)](row), f[(432)](row), f[(433)](row), f[(434)](row), f[(435)](row), f[(436)](row), f[(437)](row), f[(438)](row), f[(439)](row), 
                f[(440)](row), f[(441)](row), f[(442)](row), f[(443)](row), f[(444)](row), f[(445)](row), f[(446)](row), f[(447)](row), f[(448)](row), f[(449)](row), 
                f[(450)](row), f[(451)](row), f[(452)](row), f[(453)](row), f[(454)](row), f[(455)](row), f[(456)](row), f[(457)](row), f[(458)](row), f[(459)](row), 
                f[(460)](row), f[(461)](row), f[(462)](row), f[(463)](row), f[(464)](row), f[(465)](row), f[(466)](row), f[(467)](row), f[(468)](row), f[(469)](row), 
                f[(470)](row), f[(471)](row), f[(472)](row), f[(473)](row), f[(474)](row), f[(475)](row), f[(476)](row), f[(477)](row), f[(478)](row), f[(479)](row), 
                f[(480)](row), f[(481)](row), f[(482)](row), f[(483)](row), f[(484)](row), f[(485)](row), f[(486)](row), f[(487)](row), f[(488)](row), f[(489)](row), 
                f[(490)](row), f[(491)](row), f[(492)](row), f[(493)](row), f[(494)](row), f[(495)](row), f[(496)](row), f[(497)](row), f[(498)](row), f[(499)](row), 
                f[(500)](row), f[(501)](row), f[(502)](row), f[(503)](row), f[(504)](row), f[(505)](row), f[(506)](row), f[(507)](row), f[(508)](row), f[(509)](row), 
                f[(510)](row), f[(511)](row), f[(512)](row), f[(513)](row), f[(514)](row), f[(515)](row), f[(516)](row), f[(517)](row), f[(518)](row), f[(519)](row), 
                f[(520)](row), f[(521)](row), f[(522)](row), f[(523)](row), f[(524)](row), f[(525)](row), f[(526)](row), f[(527)](row), f[(528)](row), f[(529)](row), 
                f[(530)](row), f[(531)](row), f[(532)](row), f[(533)](row), f[(534)](row), f[(535)](row), f[(536)](row), f[(537)](row), f[(538)](row), f[(539)](row), 
                f[(540)](row), f[(541)](row), f[(542)](row), f[(543)](row), f[(544)](row), f[(545)](row), f[(546)](row), f[(547)](row), f[(548)](row), f[(549)](row), 
                f[(550)](row), f[(551)](row), f[(552)](row), f[(553)](row), f[(554)](row), f[(555)](row), f[(556)](row), f[(557)](row), f[(558)](row), f[(559)](row), 
                f[(560)](row), f[(561)](row), f[(562)](row), f[(563)](row), f[(564)](row), f[(565)](row), f[(566)](row), f[(567)](row), f[(568)](row), f[(569)](row), 
                f[(570)](row), f[(571)](row), f[(572)](row), f[(573)](row), f[(574)](row), f[(575)](row), f[(576)](row), f[(577)](row), f[(578)](row), f[(579)](row), 
                f[(580)](row), f[(581)](row), f[(582)](row), f[(583)](row), f[(584)](row), f[(585)](row), f[(586)](row), f[(587)](row), f[(588)](row), f[(589)](row), 
                f[(590)](row), f[(591)](row), f[(592)](row), f[(593)](row), f[(594)](row), f[(595)](row), f[(596)](row), f[(597)](row), f[(598)](row), f[(599)](row), 
                f[(600)](row), f[(601)](row), f[(602)](row), f[(603)](row), f[(604)](row), f[(605)](row), f[(606)](row), f[(607)](row), f[(608)](row), f[(609)](row), 
                f[(610)](row), f[(611)](row), f[(612)](row), f[(613)](row), f[(614)](row), f[(615)](row), f[(616)](row), f[(617)](row), f[(618)](row), f[(619)](row), 
                f[(620)](row), f[(621)](row), f[(622)](row), f[(623)](row), f[(624)](row), f[(625)](row), f[(626)](row), f[(627)](row), f[(628)](row), f[(629)](row), 
                f[(630)](row), f[(631)](row), f[(632)](row), f[(633)](row), f[(634)](row), f[(635)](row), f[(636)](row), f[(637)](row), f[(638)](row), f[(639)](row), 
                f[(640)](row), f[(641)](row), f[(642)](row), f[(643)](row), f[(644)](row), f[(645)](row), f[(646)](row), f[(647)](row), f[(648)](row), f[(649)](row), 
                f[(650)](row), f[(651)](row), f[(652)](row), f[(653)](row), f[(654)](row), f[(655)](row), f[(656)](row), f[(657)](row), f[(658)](row), f[(659)](row), 
                f[(660)](row), f[(661)](row), f[(662)](row), f[(663)](row), f[(664)](row), f[(665)](row), f[(666)](row), f[(667)](row), f[(668)](row), f[(669)](row), 
                f[(670)](row), f[(671)](row), f[(672)](row), f[(673)](row), f[(674)](row), f[(675)](row), f[(676)](row), f[(677)](row), f[(678)](row), f[(679)](row), 
                f[(680)](row), f[(681)](row), f[(682)](row), f[(683)](row), f[(684)](row), f[(685)](row), f[(686)](row), f[(687)](row), f[(688)](row), f[(689)](row), 
                f[(690)](row), f[(691)](row), f[(692)](row), f[(693)](row), f[(694)](row), f[(695)](row), f[(696)](row), f[(697)](row), f[(698)](row), f[(699)](row), 
                f[(700)](row), f[(701)](row), f[(702)](row), f[(703)](row), f[(704)](row), f[(705)](row), f[(706)](row), f[(707)](row), f[(708)](row), f[(709)](row), 
                f[(710)](row), f[(711)](row), f[(712)](row), f[(713)](row), f[(714)](row), f[(715)](row), f[(716)](row), f[(717)](row), f[(718)](row), f[(719)](row), 
                f[(720)](row), f[(721)](row), f[(722)](row), f[(723)](row), f[(724)](row), f[(725)](row), f[(726)](row), f[(727)](row), f[(728)](row), f[(729)](row), 
                f[(730)](row), f[(731)](row), f[(732)](row), f[(733)](row), f[(734)](row), f[(735)](row), f[(736)](row), f[(737)](row), f[(738)](row), f[(739)](row), 
                f[(740)](row), f[(741)](row), f[(742)](row), f[(743)](row), f[(744)](row), f[(745)](row), f[(746)](row), f[(747)](row), f[(748)](row), f[(749)](row), 
                f[(750)](row), f[(751)](row), f[(752)](row), f[(753)](row), f[(754)](row), f[(755)](row), f[(756)](row), f[(757)](row), f[(758)](row), f[(759)](row), 
                f[(760)](row), f[(761)](row), f[(762)](row), f[(763)](row), f[(764)](row), f[(765)](row), f[(766)](row), f[(767)](row), f[(768)](row), f[(769)](row), 
                f[(770)](row), f[(771)](row), f[(772)](row), f[(773)](row), f[(774)](row), f[(775)](row), f[(776)](row), f[(777)](row), f[(778)](row), f[(779)](row), 
                f[(780)](row), f[(781)](row), f[(782)](row), f[(783)](row), f[(784)](row), f[(785)](row), f[(786)](row), f[(787)](row), f[(788)](row), f[(789)](row), 
                f[(790)](row), f[(791)](row), f[(792)](row), f[(793)](row), f[(794)](row), f[(795)](row), f[(796)](row), f[(797)](row), f[(798)](row), f[(799)](row), 
                f[(800)](row), f[(801)](row), f[(802)](row), f[(803)](row), f[(804)](row), f[(805)](row), f[(806)](row), f[(807)](row), f[(808)](row), f[(809)](row), 
                f[(810)](row), f[(811)](row), f[(812)](row), f[(813)](row), f[(814)](row), f[(815)](row), f[(816)](row), f[(817)](row), f[(818)](row), f[(819)](row), 
                f[(820)](row), f[(821)](row), f[(822)](row), f[(823)](row), f[(824)](row), f[(825)](row), f[(826)](row), f[(827)](row), f[(828)](row), f[(829)](row), 
                f[(830)](row), f[(831)](row), f[(832)](row), f[(833)](row), f[(834)](row), f[(835)](row), f[(836)](row), f[(837)](row), f[(838)](row), f[(839)](row), 
                f[(840)](row), f[(841)](row), f[(842)](row), f[(843)](row), f[(844)](row), f[(845)](row), f[(846)](row), f[(847)](row), f[(848)](row), f[(849)](row), 
                f[(850)](row), f[(851)](row), f[(852)](row), f[(853)](row), f[(854)](row), f[(855)](row), f[(856)](row), f[(857)](row), f[(858)](row), f[(859)](row), 
                f[(860)](row), f[(861)](row), f[(862)](row), f[(863)](row), f[(864)](row), f[(865)](row), f[(866)](row), f[(867)](row), f[(868)](row), f[(869)](row), 
                f[(870)](row), f[(871)](row), f[(872)](row), f[(873)](row), f[(874)](row), f[(875)](row), f[(876)](row), f[(877)](row), f[(878)](row), f[(879)](row), 
                f[(880)](row), f[(881)](row), f[(882)](row), f[(883)](row), f[(884)](row), f[(885)](row), f[(886)](row), f[(887)](row), f[(888)](row), f[(889)](row), 
                f[(890)](row), f[(891)](row), f[(892)](row), f[(893)](row), f[(894)](row), f[(895)](row), f[(896)](row), f[(897)](row), f[(898)](row), f[(899)](row), 
                f[(900)](row), f[(901)](row), f[(902)](row), f[(903)](row), f[(904)](row), f[(905)](row), f[(906)](row), f[(907)](row), f[(908)](row), f[(909)](row), 
                f[(910)](row), f[(911)](row), f[(912)](row), f[(913)](row), f[(914)](row), f[(915)](row), f[(916)](row), f[(917)](row), f[(918)](row), f[(919)](row), 
                f[(920)](row), f[(921)](row), f[(922)](row), f[(923)](row), f[(924)](row), f[(925)](row), f[(926)](row), f[(927)](row), f[(928)](row), f[(929)](row), 
                f[(930)](row), f[(931)](row), f[(932)](row), f[(933)](row), f[(934)](row), f[(935)](row), f[(936)](row), f[(937)](row), f[(938)](row), f[(939)](row), 
                f[(940)](row), f[(941)](row), f[(942)](row), f[(943)](row), f[(944)](row), f[(945)](row), f[(946)](row), f[(947)](row), f[(948)](row), f[(949)](row), 
                f[(950)](row), f[(951)](row), f[(952)](row), f[(953)](row), f[(954)](row), f[(955)](row), f[(956)](row), f[(957)](row), f[(958)](row), f[(959)](row), 
                f[(960)](row), f[(961)](row), f[(962)](row), f[(963)](row), f[(964)](row), f[(965)](row), f[(966)](row), f[(967)](row), f[(968)](row), f[(969)](row), 
                f[(970)](row), f[(971)](row), f[(972)](row), f[(973)](row), f[(974)](row), f[(975)](row), f[(976)](row), f[(977)](row), f[(978)](row), f[(979)](row), 
                f[(980)](row), f[(981)](row), f[(982)](row), f[(983)](row), f[(984)](row), f[(985)](row), f[(986)](row), f[(987)](row), f[(988)](row), f[(989)](row), 
                f[(990)](row), f[(991)](row), f[(992)](row), f[(993)](row), f[(994)](row), f[(995)](row), f[(996)](row)
            };

            // The local function Obj is converted to a Func<Tin, object[]>, and the resulting
            // delegate keeps the captured list alive for as long as the delegate is held. The
            // returned delegate takes one row and gives back one array. It can be reused for any
            // number of rows, and each call evaluates all 997 getters again. No results are cached
            // between calls, so two calls with the same row return two distinct arrays. Those
            // arrays hold equal contents only if the getters themselves return the same values
            // each time.
            return Obj;
        }
    }
}
