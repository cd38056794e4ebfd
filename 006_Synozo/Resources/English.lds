[General]
name=English
font=Arial
size=12
RTL=F
separator=/
htmlLang=en
[Characters]
Chr01=a/A b/B c/C d/D e/E f/F g/G h/H i/I j/J k/K l/L m/M n/N o/O p/P q/Q r/R s/S t/T u/U v/V w/W x/X y/Y z/Z
[Punctuation]
medial='
diacritics=
diacriticsfollow=Yes
footnotes=+
crossreferences=+
versesegments=a b c
